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
        NoReturnAllowed
    }
}
