/*
 * Describes one rendered receipt: country, category, fiscal flag and render time.
 */
namespace NorleZo.Fiscalisation.Model.ReceiptEngine;

public class ReceiptMetadata
{
    public string CountryCode { get; set; } = "";
    public string DocumentCategory { get; set; } = "";
    public bool IsFiscalDocument { get; set; }
    /// <summary>
    /// Render duration in milliseconds.
    /// </summary>
    public double RenderTimeMs { get; set; }
}
