namespace NorleZo.Common.Licensing
{
    /// <summary>
    /// Only licence kind so far; its numeric value is zero, the enum default.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// A basic license which grants credentials for the fiscal service provider's communication module for fiscalisation in Germany.
        /// </summary>
        BasicFiscalisationGermany,
    }
}
