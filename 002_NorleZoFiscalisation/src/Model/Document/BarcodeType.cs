/*
 * Barcode formats for IFlinkInterface.PrintBarCode, numbered from 1, so the default value 0
 * matches none.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum BarcodeType
    {
        Ean8 = 1, Ean13 = 2, Code128 = 3
    };
}
