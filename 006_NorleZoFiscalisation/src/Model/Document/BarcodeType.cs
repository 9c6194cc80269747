/*
 * Barcode kinds numbered from 1, so default(BarcodeType), 0, matches no member; EnumMember gives
 * each its serialized text.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document;

public enum BarcodeType
{
    [EnumMember(Value = "[1] = Ean8")]
    Ean8 = 1,
    [EnumMember(Value = "[2] = Ean13")]
    Ean13 = 2,
    [EnumMember(Value = "[3] = Code128")]
    Code128 = 3,
    [EnumMember(Value = "[4] = QrCode")]
    QrCode = 4
}
