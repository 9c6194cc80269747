namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Ordered from the widest scope (All, 0) to the narrowest (Terminal), so the default allows
    /// every domain.
    /// </summary>
    public enum ReceiptDomain
    {        
        All,
        /// <summary>
        /// Same company
        /// </summary>
        Organization,
        /// <summary>
        /// Same company and shop/branch/location
        /// </summary>
        Store,
        /// <summary>
        /// Same company and shop/branch/location and on the same cash register
        /// </summary>
        Terminal,
    }
}
