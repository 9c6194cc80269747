/*
 * How sales and returns may share receipts: on one receipt, on one receipt per VAT rate, on
 * separate receipts, or with no returns at all.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation
{
    public enum ReturnAndSaleBehavior
    {
        [EnumMember]
        OneReceiptAllowed,
        [EnumMember]
        OneReceiptAllowedPerVatRate,
        [EnumMember]
        MultiReceipt,
        [EnumMember]
        NoReturnAllowed
    }
}
