/*
 * Spanish fiscal module that picks a region helper when it is built, based on the client's fiscal
 * region. That helper is either the Verifactu helper or the TicketBai helper, and most operations
 * are forwarded to it: storing and validating documents, queue and error queries, cloud credential
 * updates and default responses. The module also packs documents exchanged with the tax authority
 * into zip archives written to a stream the caller supplies. The helper and the Verifactu flag are
 * assigned only in the constructor, and every delegating member reads them afterwards. Client
 * state is worked out from whether a certificate exists in the certificate store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Spain.Common;
using NorleZo.Fiscalisation.Implementation.Spain.TicketBai;
using NorleZo.Fiscalisation.Implementation.Spain.Verifactu;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using Verifactu;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public sealed class TrustedFiscalModuleSpain : TrustedFiscalModuleImplementationBase<ClientConfigurationSpain, SpainFiscalisationRequiredAttribute, SpainFiscalProperties>
    {
        /// <summary>
        /// Assigned once in the constructor and used by nearly every public member. The status
        /// report property reads it with a null-conditional, so it yields null whenever this is
        /// still unassigned.
        /// </summary>
        private ITrustedModuleRegionHelper _trustedFiscalRegionHelper;
        /// <summary>
        /// True only when the Verifactu helper was created. SearchVerifactuReceipts checks this
        /// before casting the helper to that concrete type.
        /// </summary>
        private bool _isVerifactuSystem;
        public TrustedFiscalModuleSpain(
            FiscalClient client,
            ILogger logger,
            Action<IFiscalImplementationConfiguration> storeConfiguration,
            FiscalDataStorageProvider storageProvider,
            CloudService cloudService = null,
            string cloudApiKey = "",
            string cloudApiSecret = "",
            IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleSpain), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            _logger.LogInformation("Starting up spain module for region '{RegionName}' for client '{ClientId}'.", Client.FiscalRegion, Client.UniqueClientId);

            // Any region not listed in VerifactuRegions falls through to TicketBai. Both helpers
            // get the same arguments, and GetExternalCertificate is passed as a delegate so the
            // helper can fetch the certificate when it needs it rather than now.
            if (SpainFiscalProperties.VerifactuRegions.Contains(Regions.GetRegionFromName(Client.FiscalRegion).Value))
            {
                // GetUniqueCashRegisterId runs here during construction and uses this class's
                // override, so it depends on Client.StoreNumber and Client.TerminalNumber already
                // being set.
                _trustedFiscalRegionHelper = new TrustedFiscalModuleVerifactuHelper(CountryProperties, Client, logger, CloudService, storageProvider, CloudApiKey, CloudApiSecret, GetClientStoragePath(), GetUniqueCashRegisterId(), GetExternalCertificate);
                _isVerifactuSystem = true;
            }
            else
            {
                _trustedFiscalRegionHelper = new TrustedFiscalModuleTicketBaiHelper(CountryProperties, Client, logger, CloudService, storageProvider, CloudApiKey, CloudApiSecret, GetClientStoragePath(), GetUniqueCashRegisterId(), GetExternalCertificate);
                _isVerifactuSystem = false;
            }
        }

        /// <summary>
        /// Recomputed on every read. StoreDocument reads it too, so each stored document triggers a
        /// fresh certificate check.
        /// </summary>
        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var status = GetCountryUnspecificFiscalClientStatus();

                var certExists = CertificateStore.CertificateExists();

                // Overwrites whatever state the country-independent status carried: Initialized
                // when a certificate exists, NotInitialized otherwise.
                if (certExists)
                    status.State = FiscalClientState.Initialized;
                else
                    status.State = FiscalClientState.NotInitialized;

                return status;
            }
        }

        /// <summary>
        /// No cancellation is sent; the caller only receives the helper's default response.
        /// </summary>
        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        public override void CancelErrorDocument(Guid documentGuid)
        {
            // Removes the document from the helper's authority communication by its guid, which
            // takes it out of the list GetErrorDocuments returns.
            _trustedFiscalRegionHelper.GetAuthorityCommunication().DeleteDocument(documentGuid);
        }

        public override List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            // Returns the keys of every document the authority communication marks with Error
            // status.
            return _trustedFiscalRegionHelper.GetAuthorityCommunication().GetDocumentIdentifiers(AuthorityDocumentStatus.Error).Select(x => x.Key).ToList();
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            throw new NotImplementedException();
        }

        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
        }

        /// <summary>
        /// Downloads the external certificate before returning the helper's default response, so a
        /// failing download stops initialisation before any response is produced.
        /// </summary>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            DownloadExternalCertificate();
            return GetEmptyFiscalResponse();
        }

        public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            return _trustedFiscalRegionHelper.StoreDocument(document, FiscalClientStatus);
        }

        /// <summary>
        /// Writes at most 1000 documents into a new zip on the stream. These are documents that are
        /// pending, in error, or whose response was not confirmed, optionally filtered by date.
        /// Each entry is named by the document guid with no file extension.
        /// </summary>
        public void GetFilesSentToAuthority(Stream stream, DateTime? fromDate, DateTime? tillDate)
        {
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // The final argument leaves the caller's stream open after the archive is disposed, so
            // the caller can rewind it or keep reading it.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                var authorityCommunication = _trustedFiscalRegionHelper.GetAuthorityCommunication();

                // The status values are combined as flags, so one query covers all three states.
                // All contents are loaded into the dictionary before any zip entry is written.
                var pendingDocuments = authorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Pending | AuthorityDocumentStatus.Error | AuthorityDocumentStatus.ResponseNotConfirmed, fromDate, tillDate)
                        .Take(1000)
                        .ToDictionary(
                            x => x.Key,
                            x => authorityCommunication.GetAuthorityDocumentContent(x.Key).RawData);

                foreach (var document in pendingDocuments)
                {
                    var entry = archive.CreateEntry($"{document.Key}");
                    using (var entryStream = entry.Open())
                    {
                        WriteStreamToString(entryStream, document.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Zips the request XML for one document, looked up by its document number, together with
        /// the authority response if there is one. It returns how many entries were written, from 0
        /// to 2. For example, an empty XML with a stored response returns 1.
        /// </summary>
        public int GetFilesSentToAuthority(Stream stream, string documentNumber)
        {
            // A number with no matching stored document throws, and the stream is left untouched.
            var document =
                FiscalStorageProvider.DocumentStorageProvider.GetDocumentByDocumentNumber(documentNumber)
                ?? throw new InvalidEnumArgumentException("Document not found.");

            var documentGuid = document.DocumentGuid;

            var xml = _trustedFiscalRegionHelper.GetAuthorityCommunication().GetAuthorityDocumentContent(documentGuid).RawData;

            var identifier = _trustedFiscalRegionHelper.GetAuthorityCommunication().GetRequestIdentifier(documentGuid);
            var response = "";
            // An empty request identifier means no request was recorded, so no response is looked
            // up and the response stays empty.
            if (identifier != Guid.Empty)
                response = _trustedFiscalRegionHelper.GetAuthorityCommunication().GetResponse(identifier);

            var files = 0;
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                // Each entry is skipped when its content is null or empty, so the returned count
                // only includes entries that were actually written.
                if (!string.IsNullOrEmpty(xml))
                {
                    var entry = archive.CreateEntry($"{documentGuid}.xml");
                    using (var entryStream = entry.Open())
                    {
                        WriteStreamToString(entryStream, xml);
                    }
                    files++;
                }
                if (!string.IsNullOrEmpty(response))
                {
                    // The entry name is fixed, so the archive holds at most one response.
                    var entry = archive.CreateEntry($"response.xml");
                    using (var entryStream = entry.Open())
                    {
                        WriteStreamToString(entryStream, response);
                    }
                    files++;
                }
            }

            return files;
        }

        public ConsultaFactuSistemaFacturacionResponse SearchVerifactuReceipts(VerifactuSearchViewModel searchParameters)
        {
            // TicketBai regions are rejected here, which keeps the cast below from failing.
            if (!_isVerifactuSystem)
            {
                throw new Exception("You can not search for verifactu receipts in this region");
            }

            return ((TrustedFiscalModuleVerifactuHelper)_trustedFiscalRegionHelper).SearchVerifactuReceipts(Client, searchParameters);
        }

        [Obsolete("This function is deprecated and will be removed in future versions. Please use GetQueuedDocumentIdentifiers instead.")]
        public IEnumerable<string> GetQueuedFiles()
        {
            return _trustedFiscalRegionHelper.GetQueuedFiles();
        }

        public IEnumerable<Guid> GetQueuedDocumentIdentifiers()
        {
            return _trustedFiscalRegionHelper.GetQueuedDocumentIdentifiers();
        }

        [Obsolete("This function is deprecated and will be removed in future versions. Please use GetErrorDocumentIdentifiers instead.")]
        public IEnumerable<string> GetErrorFiles()
        {
            return _trustedFiscalRegionHelper.GetErrorFiles();
        }

        public IEnumerable<Guid> GetErrorDocumentIdentifiers()
        {
            return _trustedFiscalRegionHelper.GetErrorDocumentIdentifiers();
        }

        public void SetTestConnectionError(bool value)
        {
            // The direct cast throws InvalidCastException if the helper does not derive from
            // TrustedModuleRegionHelperBase.
            var helper = (TrustedModuleRegionHelperBase)_trustedFiscalRegionHelper;
            helper.SetConnectionErrorSimulation(value);
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return _trustedFiscalRegionHelper.ValidateDocumentImplementation(document, reprintDocument, reprintType);
        }

        protected override void OnCloudCredentialsSet()
        {
            _trustedFiscalRegionHelper.UpdateCloudCredentials(CloudApiKey, CloudApiSecret);
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return _trustedFiscalRegionHelper.GetFiscalResponse();
        }

        /// <summary>
        /// Exposes the helper's authority communication as the base class's status report.
        /// </summary>
        protected override IAuthorityCommunicationStatusReport AuthorityCommunicationStatusReport => _trustedFiscalRegionHelper?.GetAuthorityCommunication();

        /// <summary>
        /// Writes the string as UTF-8 into the given stream. leaveOpen keeps the stream open after
        /// the writer is disposed, because the caller's own using block owns it.
        /// </summary>
        private void WriteStreamToString(Stream stream, string content)
        {
            using (var writer = new StreamWriter(stream, encoding: System.Text.Encoding.UTF8, bufferSize: 4096, leaveOpen: true))
            {
                writer.Write(content);
                // Pushes the buffered text into the stream before the writer is disposed.
                writer.Flush();
            }
        }
    }
}
