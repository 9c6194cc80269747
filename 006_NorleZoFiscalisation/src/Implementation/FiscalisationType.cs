namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// NoFiscalisation is set to 100, which leaves a gap so that new fiscalisation kinds can be
    /// added before it.
    /// </summary>
    public enum FiscalisationType
    {
        /// <summary>
        /// Fiscalisation by signature(e.g.TSE).
        /// </summary>
        Signature,

        /// <summary>
        /// Fiscalisation by receipt printer
        /// </summary>
        FiscalPrinter,

        /// <summary>
        /// Fiscalisation by connection to a online fiscalisation server
        /// </summary>
        Online,

        /// <summary>
        /// Fiscalisation by signature and online server
        /// </summary>
        SignatureWithOnline,

        /// <summary>
        /// No fiscalisation necessary or not possible
        /// </summary>
        NoFiscalisation = 100
    }
}
