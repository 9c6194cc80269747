namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// Used both on lines (ImpactDetail) and at document level (ImpactSummaries). Amount is a
/// non-nullable decimal, so it is always written and is 0 when unset.
/// </summary>
public class ImpactClassification
{
    /// <summary>
    /// ClassificationCategoryCode.
    /// </summary>
    public string ClassificationCategoryCode { get; set; }

    /// <summary>
    /// ClassificationTypeCode.
    /// </summary>
    public string ClassificationTypeCode { get; set; }

    /// <summary>
    /// Amount.
    /// </summary>
    public decimal Amount { get; set; }
}
