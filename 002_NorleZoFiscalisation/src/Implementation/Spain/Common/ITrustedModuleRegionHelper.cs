/*
 * Declares what each Spanish region scheme supplies to the module. That is its authority
 * communication, the queued and failed entries both as file names and as document identifiers, and
 * the current fiscal response. It also validates a document and stores it together with the client
 * status.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Spain.Common
{
    /// <summary>
    /// The scheme of a Spanish region (TicketBai or Verifactu) as TrustedFiscalModuleSpain drives it
    /// (TrustedModuleRegionHelperBase implements it).
    /// </summary>
    internal interface ITrustedModuleRegionHelper
    {
        IAuthorityCommunication<SpainAuthorityCommunicationResponse> GetAuthorityCommunication();

        IEnumerable<string> GetQueuedFiles();

        IEnumerable<Guid> GetQueuedDocumentIdentifiers();

        IEnumerable<string> GetErrorFiles();

        IEnumerable<Guid> GetErrorDocumentIdentifiers();

        void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret);

        FiscalResponse GetFiscalResponse();

        /// <summary>
        /// reprintDocument and reprintType mark the document as a reprint; the result lists the
        /// validation errors found.
        /// </summary>
        List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null);

        FiscalResponse StoreDocument(Document document, FiscalClientStatus fiscalClientStatus);
    }
}
