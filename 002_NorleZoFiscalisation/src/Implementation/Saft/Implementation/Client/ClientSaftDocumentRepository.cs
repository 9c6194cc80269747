/*
 * Exposes stored documents and their closing count for a fixed date range as an
 * ISaftDocumentRepository.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client
{
    internal class ClientSaftDocumentRepository : ISaftDocumentRepository
    {
        private readonly IDocumentStorageProvider _documentStorageProvider;
        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;

        public ClientSaftDocumentRepository(IDocumentStorageProvider documentStorageProvider, DateTime fromDate, DateTime toDate)
        {
            if (documentStorageProvider == null)
            {
                throw new ArgumentNullException(nameof(documentStorageProvider));
            }
            this._documentStorageProvider = documentStorageProvider;
            this._fromDate = fromDate;
            this._toDate = toDate;
        }

        /// <summary>
        /// Storage is queried lazily when enumeration starts, with both dates passed as given, time
        /// part included.
        /// </summary>
        public IEnumerable<StoredDocument> FetchDocuments()
        {
            foreach (var doc in _documentStorageProvider.FetchStoredDocuments(_fromDate, _toDate))
            {
                yield return doc;
            }
        }

        /// <summary>
        /// Uses the same range as FetchDocuments. BaseSaftGenerator passes this number to every
        /// written file as its total count.
        /// </summary>
        public int GetClosingCount()
        {
            return _documentStorageProvider.FetchStoredDocumentClosingCount(this._fromDate, this._toDate);
        }
    }
}
