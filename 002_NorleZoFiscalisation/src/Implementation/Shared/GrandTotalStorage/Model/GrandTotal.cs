using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;

/// <summary>
/// Represents the (Grand Total) storage. Used to create a unique identifier per ECR (or bill acceptor).
/// </summary>
/// <param name="amount"></param>
/// <param name="lastTimestamp"></param>
public class GrandTotal(decimal amount, DateTimeOffset lastTimestamp)
{
    [JsonProperty]
    public decimal Amount { get; internal set; } = amount;
    [JsonProperty]
    public DateTimeOffset LastTimestamp { get; internal set; } = lastTimestamp;
    [JsonProperty]
    public string? Signature { get; set; }
}
