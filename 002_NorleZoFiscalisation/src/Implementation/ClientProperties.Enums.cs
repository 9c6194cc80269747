namespace NorleZo.Fiscalisation.Implementation
{
    // ReSharper disable InconsistentNaming
    public enum ReceiptDomain
    {
        // The existing point of sale may be located anywhere
        All,

        // The existing point of sale must be located within the same organization / company / enterprise as the sales transaction
        Organization,

        // The existing point of sale must be located within the same location / shop / subsidiary as the sales transaction
        Store,

        // The existing point of sale must be the same as the point of sale used to conduct the sales transaction
        Terminal
    }

    /// <summary>
    /// Country rule for whether returns and sales may share one receipt.
    /// </summary>
    public enum ReturnAndSaleBehavior
    {
        OneReceiptAllowed, // Only one record for both, return and receipt

        OneReceiptAllowedPerVatRate, // One per VAT rate

        MultiReceipt, // Save the transactions separately

        NoReturnAllowed // Return is not allowed
    }

    /// <summary>
    /// Whether a return may reference several sales or only one.
    /// </summary>
    public enum ReturnReferenceBehavior
    {
        Multiple,

        Single
    }
}
