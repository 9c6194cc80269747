using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// Invoice document sent to the provider. Properties without a JsonProperty name are written under
/// whatever naming the serializer settings apply. Properties marked NullValueHandling.Ignore are
/// left out of the output when null; all the others are written even when null.
/// </summary>
public class EliseCoreDocument
{
    /// <summary>
    /// Invoice TypeCode.
    /// </summary>
    public string InvoiceTypeCode { get; set; }

    /// <summary>
    /// DocumentTypeCode.
    /// </summary>
    public string DocumentTypeCode { get; set; }

    /// <summary>
    /// Currency code.
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// Series.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Series { get; set; }

    /// <summary>
    /// Number.
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// Issue DateTime.
    /// </summary>
    public DateTime DateIssued { get; set; }

    /// <summary>
    /// Icom MyData Marks In Case Of Receipt Or Credit Note
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<long> MultipleConnectedMarks { get; set; }

    /// <summary>
    /// Issuer.
    /// </summary>
    public ImpactParty Issuer { get; set; }

    /// <summary>
    /// Counterparty.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public ImpactParty CounterParty { get; set; }

    /// <summary>
    /// Details.
    /// </summary>
    public List<ImpactDetail> Details { get; set; }

    /// <summary>
    /// Summaries.
    /// </summary>
    public ImpactSummaries Summaries { get; set; }

    /// <summary>
    /// VatAnalysis.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<ImpactVat> VatAnalysis { get; set; }

    /// <summary>
    /// PaymentDetails.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public ImpactPaymentDetails PaymentDetails { get; set; }

    /// <summary>
    /// DistributionDetails.
    /// </summary>
    public ImpactDistributionDetails DistributionDetails { get; set; }

    /// <summary>
    /// AdditionalDetails.
    /// </summary>
    public ImpactAdditionalDetails AdditionalDetails { get; set; }

    /// <summary>
    /// IsDelayedCode = 16, 98, 99 - Αντιμετώπιση Σφαλμάτων
    /// </summary>
    public int IsDelayedCode { get; set; }
}
