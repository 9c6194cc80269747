using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// Card-terminal fields, from TransactionId down to Stan, are left out when null. This lets a cash
/// payment carry only a type code and an amount.
/// </summary>
public class ImpactPaymentMethod
{
    /// <summary>
    /// PaymentMethodTypeCode.
    /// </summary>
    public int? PaymentMethodTypeCode { get; set; }

    /// <summary>
    ///  Amount.
    /// </summary>
    public decimal? Amount { get; set; }

    /// <summary>
    /// TransactionId of the POS Terminal.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? TransactionId { get; set; }

    /// <summary>
    /// Terminal Id of the POS Terminal.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? TerminalId { get; set; }

    /// <summary>
    /// Provider signature.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ProvidersSignature { get; set; }

    /// <summary>
    /// auth.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Auth { get; set; }

    /// <summary>
    /// Retrieval Reference Number.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Rrn { get; set; }

    /// <summary>
    /// System trace audit number (STAN).
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? Stan { get; set; }
}
