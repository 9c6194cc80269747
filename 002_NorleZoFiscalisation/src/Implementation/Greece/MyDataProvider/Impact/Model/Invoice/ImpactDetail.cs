using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Invoice;

/// <summary>
/// One invoice line. NetTotal, VatTotal and Total are non-nullable and always written, defaulting
/// to 0. Nothing here checks that Total equals NetTotal plus VatTotal; for example, 10.00 net plus
/// 2.40 VAT should be 12.40.
/// </summary>
public class ImpactDetail
{
    /// <summary>
    /// LineNo.
    /// </summary>
    public int? LineNo { get; set; }

    /// <summary>
    /// Code eg EAN of the Item.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Code { get; set; }

    /// <summary>
    /// Product Descriptions.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<string> Descriptions { get; set; }

    /// <summary>
    /// Quantity.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public decimal? Quantity { get; set; }

    /// <summary>
    /// Unit of measure code
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? MeasurementUnitCode { get; set; }

    /// <summary>
    /// Left out of the output when null, so a line can carry totals without a unit price.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public decimal? UnitPrice { get; set; }

    /// <summary>
    /// NetValue.
    /// </summary>
    public decimal NetTotal { get; set; }

    /// <summary>
    /// TaxValue.
    /// </summary>
    public decimal VatTotal { get; set; }

    /// <summary>
    /// GrossValue.
    /// </summary>
    public decimal Total { get; set; }

    /// <summary>
    /// TaxCategory.
    /// </summary>
    public int? VatCategoryCode { get; set; }

    /// <summary>
    /// Left out when null. VatCategoryCode above has no such attribute, so a null category is
    /// written as an explicit null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? VatExemptionCategoryCode { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int? RecordTypeCode { get; set; }

    /// <summary>
    /// A per-line classification list. The summaries carry their own list, and nothing here
    /// reconciles the two.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<ImpactClassification> IncomeClassifications { get; set; }
}
