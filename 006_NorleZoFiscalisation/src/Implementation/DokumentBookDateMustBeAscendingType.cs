namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// The values are implicit. The default NotNecessary (0) applies no ordering rule.
    /// </summary>
    public enum DokumentBookDateMustBeAscendingType
    {
        /// <summary>
        /// Dokument book date must not be ascending
        /// </summary>
        NotNecessary,

        /// <summary>
        /// Dokument book date must be ascending per dokument type
        /// </summary>
        PerDocumentType,

        /// <summary>
        /// Dokument book date must be ascending for all documents
        /// </summary>
        AllDocuments,

        /// <summary>
        /// Dokument book date must be ascending for all fiscal documents.
        /// </summary>
        AllFiscalDocuments,

        // Named by the code but declared in no copy of this enum; numbered after the existing members.
        IgnoreTime = 4,
    }
}
