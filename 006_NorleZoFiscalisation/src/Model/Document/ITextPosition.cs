/*
 * Text position that may carry a barcode; BarcodeType is nullable.
 */
namespace NorleZo.Fiscalisation.Model.Document;

public interface ITextPosition
{
    string Text { get; set; }

    BarcodeType? BarcodeType { get; set; }

    string Barcode { get; set; }
}
