/*
 * A text position that can carry an optional barcode and its type.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public interface ITextPosition
    {
        string Text { get; set; }
        BarcodeType? BarcodeType { get; set; }
        string Barcode { get; set; }
    }
}
