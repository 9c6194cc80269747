/*
 * Two nullable strings, read from the lowercase JSON names input and signature.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Payment;

public class PosTransactionSignResponse
{
    [JsonProperty("input")]
    public string? Input { get; set; }

    [JsonProperty("signature")]
    public string? Signature { get; set; }
}
