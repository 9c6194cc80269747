namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// One row per VAT rate. Percentage and MyDataCode may be null, but the three amounts are always
/// written.
/// </summary>
public class ImpactVat
{
    public string Name { get; set; }

    /// <summary>
    /// MyData Code.
    /// </summary>
    public int? MyDataCode { get; set; }

    /// <summary>
    /// Tax Percentage.
    /// </summary>
    public decimal? Percentage { get; set; }

    /// <summary>
    /// UnderlyingValue.
    /// </summary>
    public decimal UnderlyingValue { get; set; }

    /// <summary>
    /// VatAmount.
    /// </summary>
    public decimal VatAmount { get; set; }

    /// <summary>
    /// GrossValue.
    /// </summary>
    public decimal GrossAmount { get; set; }
}
