namespace NorleZo.Fiscalisation.Implementation.Croatia;

/// <summary>
/// One tax line per rate on a document, with net, tax and gross amounts. For example, net 100.00 at
/// 25 percent gives tax 25.00 and gross 125.00.
/// </summary>
public class CroatiaTaxPosition
{
    /// <summary>
    /// Tax percent
    /// </summary>
    public decimal VatPercent { get; set; }

    /// <summary>
    /// Net amount without taxes
    /// </summary>
    public decimal NetAmount { get; set; }

    /// <summary>
    /// Vat amount
    /// </summary>
    public decimal VatAmount { get; set; }

    /// <summary>
    /// Gross amount (net + vat)
    /// </summary>
    public decimal GrossAmount { get; set; }

    /// <summary>
    /// Tax identification
    /// </summary>
    public int? VatIdentification { get; set; }

    /// <summary>
    /// Tax label for printing.
    /// </summary>
    public string? VatLabel { get; set; }

    /// <summary>
    /// Additional tax type identification (if applicable)
    /// PPZ, PP, PNP, PDV
    /// </summary>
    public string? AdditionalTaxTypeIdentification { get; set; }
}
