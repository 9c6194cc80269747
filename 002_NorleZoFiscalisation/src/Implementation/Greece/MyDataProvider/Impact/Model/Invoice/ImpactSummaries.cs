using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// The four totals are non-nullable and always written, defaulting to 0. Nothing here checks them
/// against the sum of the line totals.
/// </summary>
public class ImpactSummaries
{
    /// <summary>
    /// TotalNetAmount
    /// </summary>
    public decimal TotalNetAmount { get; set; }

    /// <summary>
    /// TotalVATAmount
    /// </summary>
    public decimal TotalVATAmount { get; set; }

    /// <summary>
    /// TotalGrossValue
    /// </summary>
    public decimal TotalGrossValue { get; set; }

    /// <summary>
    /// TotalPayableAmount
    /// </summary>
    public decimal TotalPayableAmount { get; set; }

    /// <summary>
    /// IncomeClassifications.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<ImpactClassification> IncomeClassifications { get; set; }
}
