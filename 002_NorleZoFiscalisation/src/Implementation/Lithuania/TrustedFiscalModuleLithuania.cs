/*
 * Implements the Lithuanian fiscal module, which drives a hardware security module through the
 * iEka utility service and reports documents to the iEka authority through asynchronous authority
 * communication. The constructor gates production use and certified versions, checks the module
 * firmware, and then wires up communication and ECJ storage in that order. InitializeClient
 * registers the cash register, issues and registers certificates, and then signs and sends an
 * opening Z report before marking the configuration activated. FiscalClientStatus reads that flag,
 * the stored registration ids and the live module status, and most operations refuse to run unless
 * it reports Initialized. Decommissioning and certificate updates require both module document
 * counters to be zero. Status lookups parse stored authority responses as JSON and match them on
 * the iEka document number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.ServiceModel;
using Microsoft.Extensions.Logging;
using RestSharp;
using NorleZo.Cloud.Shared;
using NorleZo.Common.Extensions;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Lithuania.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using NorleZo.Fiscalisation.Storage;
using DocumentType = NorleZo.Fiscalisation.Model.Document.DocumentType;
using System.Collections.Concurrent;
using System.Threading;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Signing;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using Microsoft.Extensions.Logging.Abstractions;
using System.IO.Compression;
using NorleZo.Fiscalisation.Implementation.Lithuania.EcjStorage;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
    {
        /// <summary>
        /// Created once by CreateAuthorityCommunication and released in Dispose. Decommission
        /// checks, credential updates and every status lookup go through it.
        /// </summary>
        private IAuthorityCommunication<ResponseProcessResult> _authorityCommunication;
        /// <summary>
        /// Supplies the security module proxy and sends iEka documents. It must be assigned before
        /// CreateAuthorityCommunication runs, because that method passes it on to the Lithuania
        /// communication implementation.
        /// </summary>
        private iEkaUtilityService _iEkaUtilityService;

        public const string Certificate_TransportModule = "TransportModuleCertificate";
        public const string IekaQrCodeBaseUrl = "https://kvitas.vmi.lt";
        private const int TransportCertificateRenewalPeriodDays = 14;

        private readonly ITrustedCertificateStore _trustedCertificateStore;
        private IEcjStorage _ecjStorage;
        /// <summary>
        /// Assigned in the constructor. Group 1 drops the text before the first underscore and
        /// captures everything from the Z-report type token onward.
        /// </summary>
        private readonly string ZReportFileRegex;

        /// <summary>
        /// String codes for the four collection kinds: deposit, other, purchase and refund.
        /// </summary>
        private const string CollectionTypeDeposit = "1";
        private const string CollectionTypeOther = "2";
        private const string CollectionTypePurchase = "3";
        private const string CollectionTypeRefund = "4";

        /// <summary>
        /// Builds the asynchronous authority communication with five-minute values for both
        /// timespans. The factory lambda creates a Lithuania implementation for each communication
        /// storage it is given.
        /// </summary>
        private void CreateAuthorityCommunication(ILogger logger, FiscalDataStorageProvider storageProvider)
        {
            // Guards against a second call, so an existing instance is never replaced or leaked.
            if (_authorityCommunication == null)
            {
                _authorityCommunication = AuthorityCommunicationCreator.CreateAsyncAuthorityCommunication<ResponseProcessResult, ResponseIntermediateResult>(logger,
                    Client,
                    storageProvider,
                    GetClientStoragePath(),
                    CloudApiKey,
                    CloudApiSecret,
                    CloudService,
                    TimeSpan.FromMinutes(5),
                    TimeSpan.FromMinutes(5),
                    (communicationStorage) => new AuthorityCommunicationLithuaniaImplementation(Client, communicationStorage, GetExternalCertificate, logger, _iEkaUtilityService));
            }
        }

        /// <summary>
        /// Construction order matters here. The gate checks run first, then the utility service is
        /// created, then the firmware is checked through a proxy, and only then are communication
        /// and ECJ storage created. A failed check throws before any communication is set up.
        /// </summary>
        public TrustedFiscalModuleLithuania(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) : base(client, logger, "TrustedFiscalModuleLithuania", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            ZReportFileRegex = $"^[^_]*_({IekaDocumentType.ZReport}_.*)$";

            if (!client.TestClient)
            {
                // For a non-test client, a missing configuration or a ProdWithBeta flag of false
                // stops construction.
                if (this.ClientConfiguration == null || this.ClientConfiguration.SecuredFields?.ProdWithBeta == false)
                {
                    throw new NotImplementedException(
                        "Lithuania only supported as test client or as productive client when flag \"Allow BETA version for productive usage\" was set and confirmed in configuration - BETA version.");
                }
            }

            Version moduleVersion = Assembly.GetExecutingAssembly().GetName().Version;
            ClientConfigurationLithuania clientConfiguration = client.FiscalModulImplementationConfiguration as ClientConfigurationLithuania;
            if (clientConfiguration?.SecuredFields?.CertifiedVersions?.Contains(moduleVersion.ToString()) != true)
            {
                string message = $"Current version \"{moduleVersion.ToString()}\" is not in the list of certified versions.";
                if (client?.TestClient == true)
                {
                    logger.LogCritical(message);
                }
                else
                {
                    throw new InvalidOperationException(message);
                }
            }
            _trustedCertificateStore = StaticTrustedCertificateStore.TrustedCertificateStore;
            _iEkaUtilityService = new iEkaUtilityService(logger, this.ClientConfiguration, _trustedCertificateStore);
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(true);
            _CheckSupportedFirmwareVersion(smProxy);
            CreateAuthorityCommunication(logger, storageProvider);
            _ecjStorage = EcjStorageFactory.CreateEcjStorage(logger, Client.UniqueClientId, this.GetClientStoragePath(), storageProvider.FiscalModuleEnvironment);
        }

        /// <summary>
        /// Disposes the base first and then the authority communication, which may be null if
        /// construction threw before it was created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _authorityCommunication?.Dispose();
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                FiscalClientStatus status = GetCountryUnspecificFiscalClientStatus();

                // All of these must hold for Initialized: the activation flag, the three non-empty
                // ids, and a live Registered status from the security module. Because the last
                // check queries the module on every read, any null along the proxy chain yields
                // NotInitialized.
                if (ClientConfiguration.SuccessfullActivateAtIeka && !string.IsNullOrEmpty(ClientConfiguration.IekaSecurityModuleCertificateId) && !string.IsNullOrEmpty(ClientConfiguration.CashRegisterRegistrationNo) && !string.IsNullOrEmpty(ClientConfiguration.SecurityModuleRegistrationNo) && (_iEkaUtilityService.GetSecurityModuleProxy()?.GetStatus()?.StatusData?.CashRegisterStatus == CashRegisterStatusCode.Registered))
                {
                    status.State = FiscalClientState.Initialized;
                }
                else
                {
                    status.State = FiscalClientState.NotInitialized;
                }

                return status;
            }
        }

        /// <summary>
        /// Example: DocumentType.Receipt gives "Receipt_SymmetricKey".
        /// </summary>
        public static string GetSymmetricKeyParameterName(DocumentType documentType)
        {
            return $"{documentType}_SymmetricKey";
        }

        /// <summary>
        /// Stores the document with the cancel flag set, then writes an audit entry with the
        /// document's gross total. The audit entry is written after the store, so a store that
        /// throws leaves no cancellation log.
        /// </summary>
        public override FiscalResponse CancelDocument(Document document)
        {
            FiscalResponse result = DoStoreDocument(document, true);

            TrustedFiscalModule.AddAuditLog(new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.DocumentCancellationRequested, "AUTO", document.DocumentGuid, document.User, document.GetTotalGrossAmount(), ""), true, out _);

            return result;
        }

        /// <summary>
        /// Only checks the state and returns an empty response. The actual document content goes
        /// through StoreDocument.
        /// </summary>
        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            if (this.FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("System must be initialized first.");
            }

            return this.GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Both checks throw on failure, so the empty response is returned only when no Z report is
        /// pending and no data is still waiting to be sent.
        /// </summary>
        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            this.ValidateEodWasPerformed();
            this.ValidateAllDataSentToCloud();

            return this.GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Non-zero fiscal or non-fiscal counters in the security module mean documents have been
        /// issued since the last Z report.
        /// </summary>
        internal void ValidateEodWasPerformed()
        {
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy();
            var currentFiscalDocDocNr = smProxy.GetParamValue<int>(ParamIdCode.CurrentFiscalDocDocNr);
            var currentNonFiscalDocDocNr = smProxy.GetParamValue<int>(ParamIdCode.CurrentNonFiscalDocDocNr);
            if (currentFiscalDocDocNr > 0 || currentNonFiscalDocDocNr > 0)
            {
                throw new InvalidOperationException("Cannot decommission cash register, End of Day report (Z) must be performed first.");
            }
        }
        /// <summary>
        /// Anything still Queued or Sent in the authority communication, or queued files in the
        /// cloud service, blocks decommissioning. When CloudService is null, the cloud check is
        /// skipped.
        /// </summary>
        internal void ValidateAllDataSentToCloud()
        {
            var queued = _authorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Queued);
            var sent = _authorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Sent);
            if ((queued.Count > 0) || (sent.Count > 0))
            {
                throw new InvalidOperationException("Cannot decommission cash register, not all documents have been successfully sent to iEKA cloud.");
            }

            if ((CloudService != null) && (CloudService.QueuedFiles > 0))
            {
                throw new InvalidOperationException("Cannot decommission cash register, not all documents have been successfully sent to NorleZo cloud.");
            }
        }

        protected override void OnCloudCredentialsSet()
        {
            _authorityCommunication.UpdateCloudCredentials(this.CloudApiKey, this.CloudApiSecret);
        }

        /// <summary>
        /// Joins store and terminal number with '-'.
        /// </summary>
        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(this.Client.StoreNumber, this.Client.TerminalNumber, '-');
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // Re-initializing is rejected. This relies on the same live status check used by
            // FiscalClientStatus.
            if (this.FiscalClientStatus.State == FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("System already initialized.");
            }

            if (!Client.TestClient && !_GetIsStickProduction())
            {
                throw new InvalidOperationException("Stick is not production");
            }

            // Credentials are required both for the cloud connector below and for the authority
            // communication, which receives them on the next line.
            if (string.IsNullOrEmpty(CloudApiKey) || string.IsNullOrEmpty(CloudApiSecret))
            {
                throw new InvalidOperationException("Cloud connection not possible because credentials not set.");
            }
            _authorityCommunication.UpdateCloudCredentials(CloudApiKey, CloudApiSecret);

            // The serial number from a fresh proxy identifies the cash register during
            // registration. An empty value aborts before anything is registered.
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(true);
            string serialNr = smProxy?.GetSerialNr().AnswerData.Value;
            if (string.IsNullOrEmpty(serialNr))
            {
                throw new InvalidOperationException("Serial number cannot be determined.");
            }

            _CheckSupportedFirmwareVersion(smProxy);

            using (var cloudConnector = new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))
            {
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

                // The steps run in order: registration, module data, then new certificates. Any
                // exception here propagates before the activation flag is set, so the client stays
                // NotInitialized.
                _RegisterCashregister(cloudConnector, serialNr);
                _SetStickData();
                _GenerateAndSetSecurityModuleCertificates(cloudConnector, CertificateStatusCode.Valid);
                // Waits five seconds so the new certificate is available through CloudConnect
                // before it is registered at iEka.
                System.Threading.Thread.Sleep(5000);// Allow certificate propagation at CloudConnect

                // The start document must be dated after the certificate becomes usable. Example:
                // if the certificate is available at 10:00:05 and the BookDate is 10:00:00, the
                // BookDate becomes 10:00:06. A null result falls back to the current time.
                var certifWhenAvailavle = _RegisterSecurityModuleCertificateAtIeka(false) ?? DateTimeOffset.Now;
                if (certifWhenAvailavle >= startDocument.BookDate)
                {
                    startDocument.BookDate = certifWhenAvailavle.AddSeconds(1);
                }

                var (fiscalDayDocument, fiscalResponse) = this._ConvertAndSignZReport(startDocument);

                string requestNr = Guid.NewGuid().ToString();
                // A fresh GUID serves as the request number. The returned iEka request numbers are
                // stored with the saved Z report.
                var (iekaCashRegisterRequestNr, iekaSecurityModuleRequestNr) = _iEkaUtilityService.SendIekaDocuments(this.Client, null, fiscalDayDocument, requestNr);

                // Failures while saving or generating the ECJ are only logged. By this point the
                // documents have already been sent, so activation proceeds regardless.
                try
                {
                    _SaveInitialZReportToAuthcomDoneFolder(fiscalDayDocument, startDocument.DocumentGuid, requestNr, iekaCashRegisterRequestNr, iekaSecurityModuleRequestNr);
                    _CallReceiptEngine(startDocument, fiscalResponse);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error while saving initial ZReport to authcom done folder or generating ECJ.");
                }

                // Persisting the flag is what lets FiscalClientStatus report Initialized from now
                // on.
                ClientConfiguration.SuccessfullActivateAtIeka = true;
                StoreConfiguration(ClientConfiguration);
                return fiscalResponse;
            }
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
            return DoStoreDocument(document);
        }

        /// <summary>
        /// Builds the print fields without an error code, so the offline note appears only if iEka
        /// is currently offline.
        /// </summary>
        public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            Dictionary<string, string> printFields = this.PopulatePrintingFields(document, reprintType, null);
            return this._getFiscalResponse(printFields);
        }

        public override void CloudConnectFiscalModuleImplementation()
        {
            base.CloudConnectFiscalModuleImplementation();
            var fiscalClientStatus = this.FiscalClientStatus.State;
        }

        /// <summary>
        /// Rotates certificates for an initialized client. A Z report must have been done first,
        /// because the counters are checked before anything is changed.
        /// </summary>
        public void UpdateCertificates()
        {
            if (this.FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException("Sistema pirmiausia turi būti inicijuota. / System must be initialized first.");
            }

            if (string.IsNullOrEmpty(this.CloudApiKey) || string.IsNullOrEmpty(this.CloudApiSecret))
            {
                throw new InvalidOperationException("Neįmanoma atnaujinti sertifikatų, nes nėra nustatyti prisijungimo duomenys. Prieš tai paleiskite CloudConnect. / It's not possible to update certificates because credentials not set. Please run CloudConnect before.");
            }

            var lastDocument = TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(true, false);
            if (smProxy.GetParamValue<int>(ParamIdCode.CurrentFiscalDocDocNr) > 0 || smProxy.GetParamValue<int>(ParamIdCode.CurrentNonFiscalDocDocNr) > 0)
            {
                throw new InvalidOperationException("Negalima pakeisti sertifikatų, pirmiausia atspausdinkite ataskaitą (Z) / Unable to change certificates, create report (Z) first.");
            }

            using (var cloudConnector = new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))
            {
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);
                // The transport certificate is checked before the module certificates.
                _CheckAndUpdateTransportCertificate(cloudConnector);
                // Registration at iEka and the opening Z report happen only when new module
                // certificates were actually set.
                if (_GenerateAndSetSecurityModuleCertificates(cloudConnector, CertificateStatusCode.Exists | CertificateStatusCode.Valid))
                {
                    _RegisterSecurityModuleCertificateAtIeka(true);

                    // A start document dated now is signed and sent as a Z report, mirroring the
                    // initial activation flow.
                    var pseudoStartDocument = GetStartDocument(DateTimeOffset.Now);
                    var (fiscalDayDocument, fiscalResponse) = _ConvertAndSignZReport(pseudoStartDocument);
                    string requestNr = Guid.NewGuid().ToString();
                    _iEkaUtilityService.SendIekaDocuments(this.Client, null, fiscalDayDocument, requestNr);
                }
            }
        }

        public Dictionary<string, string> PopulatePrintingFields(Document document, ReprintType? reprintType, LithuaniaSecurityModuleErrorCode? error = null, bool cancelDocument = false)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            if (IsCopy(reprintType))
            {
                result.Add("Np_Duplicate", "kopija");
            }

            // && binds tighter than ||, so the offline note is added when a non-OK error is given,
            // or whenever iEka is offline.
            if (error.HasValue && error != LithuaniaSecurityModuleErrorCode.OK || this.IekaIsOffline())
            {
                result.Add("Np_OfflineFromAuthorities", "Nėra ryšio su i.EKA sistema. Duomenys apdorojami neprisijungus.");
            }

            if (cancelDocument)
            {
                result.Add("Np_TransactionAbandonned01", "PANAIKINTAS");
            }

            switch (document.DocumentType)
            {
                case DocumentType.Receipt:
                    // The return marker requires a cancellation that references another document
                    // or position, with no item position having a positive gross value. Because
                    // All returns true on an empty sequence, a document with no item positions
                    // also qualifies.
                    if (document.CancellationDocument)
                    {
                        if (document.DocumentReference != null || document.Positions.Any(p => p.PositionReference != null))
                        {
                            if (document.GetItemPositions().All(p => p.GrossValue <= 0))
                            {
                                result.Add("Np_ReturnDocument", "GRĄŽINIMAS");
                            }
                        }
                    }

                    break;

                case DocumentType.PayIn:
                case DocumentType.PayOut:
                    result.Add("Np_PayIn", "INFO KVITO PATIKRINIMUI");
                    break;

                case DocumentType.EndOfDay:
                    result.Add("Np_EndOfDay", "DIENOS FISKALINĖ ATASKAITA");
                    break;

                case DocumentType.CashCheck:
                    result.Add("Np_CashCheck", "DIENOS TARPINĖ ATASKAITA");
                    break;

                case DocumentType.PreliminaryReceipt:
                    result.Add("Np_PreliminaryReceipt", "IŠANKSTINĖ SĄSKAITA");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Rejects anything that is not a GUID. Returns null while no response has been stored for
        /// the request.
        /// </summary>
        public ResponseProcessResult CheckIekaStateByIekaRequestNr(string iekaRequestNr)
        {
            if (!Guid.TryParse(iekaRequestNr, out Guid parsedIekaRequestNr))
            {
                throw new ArgumentException(@"The iEka request number is not a valid Guid!", nameof(iekaRequestNr));
            }

            string response = _authorityCommunication.GetResponse(parsedIekaRequestNr);

            if (string.IsNullOrWhiteSpace(response))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<ResponseProcessResult>(response);
        }

        /// <summary>
        /// Scans the stored responses of finished requests (Success or Error), reading each
        /// distinct request only once. It returns the first status whose document number matches,
        /// or null if none does.
        /// </summary>
        public DocumentStatus CheckDocumentStatusByIekaDocumentNumber(int iekaDocumentNumber)
        {
            IDictionary<Guid, Guid?> identifiers = _authorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Success | AuthorityDocumentStatus.Error);

            foreach (var distinctRequestIdentifier in identifiers.Values.Distinct())
            {
                string response = _authorityCommunication.GetResponse(distinctRequestIdentifier.Value);

                if (string.IsNullOrWhiteSpace(response))
                {
                    continue;
                }

                ResponseProcessResult result = JsonConvert.DeserializeObject<ResponseProcessResult>(response);

                DocumentStatus documentStatus = result?.DocumentsStatuses?.FirstOrDefault(x => x.documentNumber == iekaDocumentNumber);

                if (documentStatus != null)
                {
                    return documentStatus;
                }
            }

            return null;
        }

        /// <summary>
        /// Traces a document GUID to its status in three steps: read the iEka document number from
        /// the stored request content, find the request identifier, then parse the response. Each
        /// step returns null if it yields nothing.
        /// </summary>
        public DocumentStatus CheckDocumentStatusByDocumentNumber(Guid documentNumber)
        {
            var requestContent = _authorityCommunication.GetAuthorityDocumentContent(documentNumber).RawData;

            int? iekaDocumentNumber = AuthorityCommunicationLithuaniaImplementation.GetIekaNoFiscalDocumentContentFromAuthorityTransferData(requestContent)?.documentHeader?.documentNumber;
            if (iekaDocumentNumber == null)
            {
                return null;
            }

            Guid distinctRequestIdentifier = _authorityCommunication.GetRequestIdentifier(documentNumber);
            if (Guid.Empty.Equals(distinctRequestIdentifier))
            {
                return null;
            }

            var response = _authorityCommunication.GetResponse(distinctRequestIdentifier);
            if (string.IsNullOrWhiteSpace(response))
            {
                return null;
            }

            ResponseProcessResult result = JsonConvert.DeserializeObject<ResponseProcessResult>(response);
            DocumentStatus documentStatus = result?.DocumentsStatuses?.FirstOrDefault(x => x.documentNumber == iekaDocumentNumber);


            // A request-level FATAL or ERROR overrides a missing, still-processing or
            // accepted-with-warnings document status. A REJECTED request maps to DECLINED and any
            // other state maps to HAD_ERRORS, carrying the request's error text.
            if (result?.StateErrors != null && result.StateErrors.Any(x => (x.severity == Severity.FATAL) || x.severity == Severity.ERROR))
            {
                if ((documentStatus == null) ||
                    (documentStatus.documentState == DocumentState.PROCESSING) ||
                    (documentStatus.documentState == DocumentState.ACCEPTED_WITH_WARNINGS))
                {
                    return new DocumentStatus
                    {
                        documentState = result.State == State.REJECTED
                            ? DocumentState.DECLINED
                            : DocumentState.HAD_ERRORS
                        ,
                        errors = new[] { new Error { detail = result.ErrorText } }
                    };
                }
            }

            return documentStatus;
        }
    }
}
