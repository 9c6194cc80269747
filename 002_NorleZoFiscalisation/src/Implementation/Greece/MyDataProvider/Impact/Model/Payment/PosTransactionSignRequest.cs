/*
 * Request body for signing a POS transaction, with an explicit camelCase JSON name on each
 * property so wire names stay fixed if a C# property is renamed. Unlike ImpactDetail and
 * ImpactPaymentMethod, no property here uses NullValueHandling.Ignore, so under default serializer
 * settings an unset field is written as null rather than omitted.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Payment;

public class PosTransactionSignRequest
{
    [JsonProperty("nspCode")]
    public NspCode? NspCode { get; set; }

    [JsonProperty("issuerTin")]
    public string? IssuerTin { get; set; }

    [JsonProperty("issueDate")]
    public DateTime? IssueDate { get; set; }

    [JsonProperty("branchCode")]
    public int? BranchCode { get; set; }

    [JsonProperty("invoiceTypeCode")]
    public string? InvoiceTypeCode { get; set; }

    /// <summary>
    /// SeriesNumber
    /// </summary>
    [JsonProperty("series")]
    public string? Series { get; set; }

    /// <summary>
    /// SeriesNumber
    /// </summary>
    [JsonProperty("identifier")]
    public string? Identifier { get; set; }

    [JsonProperty("mark")]
    public long? Mark { get; set; }

    /// <summary>
    /// These amounts are double, whereas the invoice models use decimal, so moving a value between
    /// them needs an explicit cast.
    /// </summary>
    [JsonProperty("paymentAmount")]
    public double? PaymentAmount { get; set; }

    [JsonProperty("tipAmount")]
    public double? TipAmount { get; set; }

    [JsonProperty("totalNetAmount")]
    public double? TotalNetAmount { get; set; }

    [JsonProperty("totalVatAmount")]
    public double? TotalVatAmount { get; set; }

    [JsonProperty("totalAmount")]
    public double? TotalAmount { get; set; }

    [JsonProperty("terminalId")]
    public string? TerminalId { get; set; }

    /// <summary>
    /// TransactionId
    /// </summary>
    [JsonProperty("paymentId")]
    public string? PaymentId { get; set; }

    [JsonProperty("signatureDurationType")]
    public SignatureDurationTypeCodes? SignatureDurationType { get; set; }

}
