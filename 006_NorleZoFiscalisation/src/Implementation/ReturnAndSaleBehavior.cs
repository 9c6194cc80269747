namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// The values are implicit, so inserting a member renumbers any stored numbers.
    /// </summary>
    public enum ReturnAndSaleBehavior
    {
        OneReceiptAllowed,
        OneReceiptAllowedPerVatRate,
        MultiReceipt,
        NoReturnAllowed,

        // Named by the code but declared in no copy of this enum; numbered after the existing members.
        MixSalesAndReturnOnTaxPositions = 4,
        MixSalesAndReturnPositions = 5,
    }
}
