/*
 * Barcode formats for ITextPosition, which holds this type as nullable. Numbering starts at 1, so
 * default(BarcodeType) matches no member.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum BarcodeType
    {
        [EnumMember(Value = "[1] = " + nameof(Ean8))]
        Ean8 = 1,        
        [EnumMember(Value = "[2] = " + nameof(Ean13))]
        Ean13 = 2,
        [EnumMember(Value = "[3] = " + nameof(Code128))]
        Code128 = 3,
        [EnumMember(Value = "[4] = " + nameof(QrCode))]
        QrCode =  4
    }

}
