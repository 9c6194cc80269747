using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace NorleZo.FiscalService.Base.Controllers
{
    /// <summary>
    /// Documents of a client: create, store, validate, cancel, revert and reprint them, query the
    /// stored ones, the customer display, QR codes, the printer's paper state and the audit log.
    /// </summary>
    [Route("/api/v1/transactions")]
    [Authorize]
    public class TransactionsController : BaseController
    {
        public TransactionsController(ILogger<TransactionsController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Creates a document of the given type for the client to fill and store.
        /// </summary>
        [Route("createDocument")]
        [HttpPut]
        public FiscalResponse CreateDocument([FromQuery] Guid uniqueClientId, [FromQuery] DocumentType documentType)
        {
            return GetTrustedFiscalModule(uniqueClientId).CreateDocument(documentType);
        }

        /// <summary>
        /// Stores (books) a document created by createDocument.
        /// </summary>
        [Route("storeDocument")]
        [HttpPost]
        public FiscalResponse StoreDocument([FromBody] Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return GetTrustedFiscalModule(document.UniqueClientId).StoreDocument(document);
        }

        /// <summary>
        /// Validates a document against the client's country rules; an empty list when it is valid.
        /// </summary>
        [Route("validateDocument")]
        [HttpPost]
        public List<DocumentValidationError> ValidateDocument([FromBody] Document document, [FromQuery] bool cancelledDocument = false, [FromQuery] bool reprintDocument = false, [FromQuery] ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return GetTrustedFiscalModule(document.UniqueClientId).ValidateDocument(document, cancelledDocument, reprintDocument, reprintType);
        }

        /// <summary>
        /// Validates a document sent as its original json string (the body is that string, json encoded).
        /// </summary>
        [Route("validateDocumentString")]
        [HttpPost]
        public List<DocumentValidationError> ValidateDocumentString([FromBody] string documentString)
        {
            if (string.IsNullOrEmpty(documentString))
                throw new ArgumentNullException(nameof(documentString));

            return ValidateDocument(JsonConvert.DeserializeObject<Document>(documentString));
        }

        /// <summary>
        /// Cancels a document where the country allows it.
        /// </summary>
        [Route("cancelDocument")]
        [HttpPost]
        public FiscalResponse CancelDocument([FromBody] Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return GetTrustedFiscalModule(document.UniqueClientId).CancelDocument(document);
        }

        /// <summary>
        /// Returns the document's cancellation: a copy with a new guid and every amount reverted, referring to the original.
        /// </summary>
        [Route("revertDocument")]
        [HttpPost]
        public Document RevertDocument([FromBody] Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return GetTrustedFiscalModule(document.UniqueClientId).RevertDocument(document);
        }

        /// <summary>
        /// Reprints the stored document with the given guid.
        /// </summary>
        /// <param name="daysBack">Days of stored files searched, -1 for all.</param>
        [Route("reprintDocument/{clientId}/{documentGuid}")]
        [HttpPut]
        public FiscalResponse ReprintDocument([FromRoute] Guid clientId, [FromRoute] Guid documentGuid, [FromBody] User user, [FromQuery] string reason, [FromQuery] int daysBack = -1, [FromQuery] ReprintType? reprintType = null)
        {
            return GetTrustedFiscalModule(clientId).ReprintDocument(documentGuid, user, reason, daysBack, reprintType);
        }

        /// <summary>
        /// Reprints the given document.
        /// </summary>
        [Route("reprintDocument")]
        [HttpPut]
        public FiscalResponse ReprintDocument([FromBody] Document document, [FromQuery] string reason, [FromQuery] ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return GetTrustedFiscalModule(document.UniqueClientId).ReprintDocument(document, reason, reprintType);
        }

        /// <summary>
        /// Gets the start document of the client.
        /// </summary>
        /// <param name="bookDate">The book date to set, e.g. when the device was offline at the time.</param>
        [Route("document/{clientId}/start")]
        [HttpGet]
        public Document GetStartDocument([FromRoute] Guid clientId, [FromQuery] DateTime? bookDate = null)
        {
            return GetTrustedFiscalModule(clientId).GetStartDocument(bookDate);
        }

        /// <summary>
        /// Gets the last stored document.
        /// </summary>
        [Route("document/{clientId}/last")]
        [HttpGet]
        public Document GetLastDocument([FromRoute] Guid clientId)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.GetLastDocument();
        }

        /// <summary>
        /// Gets the stored document with the given guid, null if there is none.
        /// </summary>
        /// <param name="daysBack">Days of stored files searched, -1 for all.</param>
        [Route("document/{clientId}/{documentGuid}")]
        [HttpGet]
        public Document GetDocument([FromRoute] Guid clientId, [FromRoute] Guid documentGuid, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, daysBack);
        }

        /// <summary>
        /// Answers whether the document with the given guid is stored (200) or not (404).
        /// </summary>
        [Route("document/{clientId}/{documentGuid}")]
        [HttpHead]
        public IActionResult DocumentExists([FromRoute] Guid clientId, [FromRoute] Guid documentGuid, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.DocumentExists(documentGuid, daysBack) ? Ok() : NotFound();
        }

        /// <summary>
        /// Gets the fiscal response of the stored document with the given guid.
        /// </summary>
        [Route("document/{clientId}/{documentGuid}/response")]
        [HttpGet]
        public FiscalResponse GetDocumentResponse([FromRoute] Guid clientId, [FromRoute] Guid documentGuid, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.GetDocumentResponse(documentGuid, daysBack);
        }

        /// <summary>
        /// Gets the stored document with the given document id, null if there is none.
        /// </summary>
        [Route("document/{clientId}/id/{documentId}")]
        [HttpGet]
        public Document GetDocument([FromRoute] Guid clientId, [FromRoute] string documentId, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentId, daysBack);
        }

        /// <summary>
        /// Answers whether the document with the given document id is stored (200) or not (404).
        /// </summary>
        [Route("document/{clientId}/id/{documentId}")]
        [HttpHead]
        public IActionResult DocumentExists([FromRoute] Guid clientId, [FromRoute] string documentId, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.DocumentExists(documentId, daysBack) ? Ok() : NotFound();
        }

        /// <summary>
        /// Gets the fiscal response of the stored document with the given document id.
        /// </summary>
        [Route("document/{clientId}/id/{documentId}/response")]
        [HttpGet]
        public FiscalResponse GetDocumentResponse([FromRoute] Guid clientId, [FromRoute] string documentId, [FromQuery] int daysBack = -1)
        {
            return GetTrustedFiscalModule(clientId).FiscalStorageProvider.DocumentStorageProvider.GetDocumentResponse(documentId, daysBack);
        }

        /// <summary>
        /// Shows two lines of text on the customer display.
        /// </summary>
        [Route("display/{clientId}")]
        [HttpPost]
        public void DisplayText([FromRoute] Guid clientId, [FromQuery] string line1, [FromQuery] string line2, [FromBody] User user = null)
        {
            GetTrustedFiscalModule(clientId).DisplayText(line1, line2, user);
        }

        /// <summary>
        /// Returns a QR code of the data as a base 64 image.
        /// </summary>
        /// <param name="size">Pixels per module.</param>
        [Route("getQrCodeBase64")]
        [HttpGet]
        public string GetQrCodeBase64([FromQuery] string data, [FromQuery] int size = 3)
        {
            return QrCode.GenerateQrCodeBase64(data, size);
        }

        /// <summary>
        /// Gets the printer's last paper state.
        /// </summary>
        [Route("printer/{clientId}/paperState")]
        [HttpGet]
        public PaperState PrinterPaperState([FromRoute] Guid clientId)
        {
            return GetTrustedFiscalModule(clientId).ModulImplementation.PrinterPaperState();
        }

        /// <summary>
        /// Adds an entry to the client's audit log.
        /// </summary>
        [Route("auditlog")]
        [HttpPost]
        public FiscalResponse AddAuditLog([FromBody] AuditLogEntry auditLogEntry)
        {
            if (auditLogEntry == null)
                throw new ArgumentNullException(nameof(auditLogEntry));

            return GetTrustedFiscalModule(auditLogEntry.UniqueClientId).AddAuditLog(auditLogEntry, true, out _);
        }

        /// <summary>
        /// Gets the client's audit log entries in the date range.
        /// </summary>
        [Route("auditlog/{clientId}")]
        [HttpGet]
        public List<AuditLogEntry> GetAuditLog([FromRoute] Guid clientId, [FromQuery] DateTime? fromDate = null, [FromQuery] DateTime? tillDate = null)
        {
            return GetTrustedFiscalModule(clientId).GetAuditLog(fromDate, tillDate);
        }
    }
}
