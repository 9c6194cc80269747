/*
 * Narrows the shared SAF-T extraction for Norway. Cash-transaction handling runs only for document
 * types that NorwayExportScope accepts. X-report documents also get a closing event and a
 * grand-total entry in the SAF-T document, both under one report key, while other documents get
 * only the base pre-processing.
 */
using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft
{
    internal class NorwaySaftDataExtractor : BaseSaftDataExtractor
    {
        public NorwaySaftDataExtractor(FiscalClient fiscalClient, string userId, bool isInCloud, bool exportRawData, string certificatePem, DateTime fromDate, DateTime toDate, SaftDataExtractionTypesEnum saftDataExtractionType) : base(fiscalClient, userId, isInCloud, exportRawData, certificatePem, fromDate, toDate, saftDataExtractionType) { }

        protected override void HandleCashTransactions(StoredDocument storedDocument)
        {
            // Document types outside the Norwegian cash set are skipped before the base handling
            // sees them.
            if (!NorwayExportScope.IsCashTransaction(storedDocument.Document.DocumentType))
            {
                return;
            }

            base.HandleCashTransactions(storedDocument);
        }

        protected override void PushDocumentPreProcess(StoredDocument storedDocument)
        {
            // The base step runs first for every document, X-report or not.
            base.PushDocumentPreProcess(storedDocument);

            if (!NorwayReportDocuments.IsXReport(storedDocument.Document.DocumentType))
            {
                return;
            }

            // One key derived from the document GUID indexes both the closing event and the grand
            // total.
            var eventKey = NorwayEventReportMapper.XReportId(storedDocument.Document.DocumentGuid);
            _saftDocument.ClosingsEvents.AddOnlyNew(eventKey, NorwayEventReportMapper.CreateXReportClosingEvent(storedDocument, _fiscalClient));
            _saftDocument.GrandTotalSales.AddOnlyNew(eventKey, NorwayEventReportMapper.CreateReportGrandTotal(storedDocument));
        }
    }
}
