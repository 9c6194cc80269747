/*
 * Supplies documents for a date range whose end is moved forward to a closing date, so documents
 * up to that closing are included. After the stored documents, it also yields the storage's actual
 * documents in the same range, each wrapped as a StoredDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client
{
    // Gets document until the first documen of next closing, to make sure that is not split in different reports
    internal class ClientSaftNextClosingDocumentRepository : ISaftDocumentRepository
    {
        private readonly IDocumentStorageProvider _documentStorageProvider;
        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;
        private readonly DateTime _tillDate;

        public ClientSaftNextClosingDocumentRepository(IDocumentStorageProvider documentStorageProvider, DateTime fromDate, DateTime toDate)
        {
            if (documentStorageProvider == null)
            {
                throw new ArgumentNullException(nameof(documentStorageProvider));
            }
            this._documentStorageProvider = documentStorageProvider;
            this._fromDate = fromDate;
            this._toDate = toDate;
            _tillDate = _GetTillDate();
        }

        public IEnumerable<StoredDocument> FetchDocuments()
        {
            foreach (var doc in _documentStorageProvider.FetchStoredDocuments(_fromDate.Date, _tillDate.Date))
            {
                yield return doc;
            }
            // Each wrapped document gets its own Guid as ClosingIdentifier, so
            // SaftClosingIdentifierWorkflowManager sees every one of them as a separate closing.
            var orderedDocuments = _documentStorageProvider.GetActualDocuments().Where(d => d.BookDate.Date >= _fromDate.Date && d.BookDate.Date <= _tillDate.Date).OrderBy(d => d.BookDate);

            foreach (var orderedDocument in orderedDocuments)
            {
                var currentResponse = _documentStorageProvider.GetDocumentResponse(orderedDocument.DocumentGuid);
                yield return new StoredDocument
                {
                    ClosingIdentifier = orderedDocument.DocumentGuid.ToString(),
                    Document = orderedDocument,
                    FiscalResponse = currentResponse
                };
                
            }

            
            
        }

        /// <summary>
        /// Counts closings of stored documents over the same widened day range.
        /// </summary>
        public int GetClosingCount()
        {
            return _documentStorageProvider.FetchStoredDocumentClosingCount(this._fromDate.Date, this._tillDate.Date);
        }

        /// <summary>
        /// An end date in the future, today or yesterday gives today. An end date further back
        /// gives the date that storage returns from GetNextClosingDate for it, or the end date
        /// itself when storage returns none.
        /// </summary>
        private DateTime _GetTillDate()
        {
            var current = _toDate.Date;
            var today = DateTime.Now.Date;
            if (current > today)
                current = today;
            if (current == today)
                return current;
            if (current.AddDays(1) == today)
                return current.AddDays(1);
            var nextClosingDate = _documentStorageProvider.GetNextClosingDate(current);
            if (nextClosingDate.HasValue)
                current = nextClosingDate.Value.Date;
            return current;
        }
    }
}
