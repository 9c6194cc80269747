using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft
{
    /// <summary>
    /// Norwegian SAF-T sales-transaction export scope.
    ///
    /// Cash-transaction detection reads the document types from the Norwegian
    /// property pack: <c>NorwayFiscalProperties.FiscalDocumentTypes</c>.
    /// </summary>
    internal static class NorwayExportScope
    {
        /// <summary>
        /// Built once per process from a fresh property pack, so later edits to that pack's list
        /// are not seen here; a HashSet gives constant-time lookups and drops duplicate types.
        /// </summary>
        private static readonly HashSet<DocumentType> CashTransactionDocumentTypes = new HashSet<DocumentType>(
            new NorwayFiscalProperties().FiscalDocumentTypes);

        /// <summary>
        /// A type absent from the property pack's list is never treated as a cash transaction.
        /// </summary>
        internal static bool IsCashTransaction(DocumentType documentType) => CashTransactionDocumentTypes.Contains(documentType);
    }
}
