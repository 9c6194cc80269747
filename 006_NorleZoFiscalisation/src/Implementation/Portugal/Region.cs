namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    /// <summary>
    /// Tax Regions
    /// </summary>
    public enum Region
    {
        /// <summary>
        /// Portugal is the value after Acores and Madeira; the values are implicit, from 0 to 2.
        /// </summary>
        Acores,
        Madeira,
        Portugal
    }
}
