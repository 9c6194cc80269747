namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// MiniPos is a stricter form of Mandatory, so a check written only as "== Mandatory" does not
    /// cover it.
    /// </summary>
    public enum CertificationType
    {
        /// <summary>
        /// The certification process is not necessary.
        /// </summary>
        NotNecessary,

        /// <summary>
        /// The certification process of the pos is optional.
        /// </summary>
        Optional,

        /// <summary>
        /// The certification process is strictly required.
        /// </summary>
        Mandatory,

        /// <summary>
        /// The certification process is strictly required and only for mini pos.
        /// </summary>
        MiniPos
    }
}
