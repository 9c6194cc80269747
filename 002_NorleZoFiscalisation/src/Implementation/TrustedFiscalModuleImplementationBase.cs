/*
 * Supplies the shared part of a country fiscal module: document and client validation, cloud
 * uploads, certificate handling, signing and status reporting, with country specifics coming from
 * the three type arguments and from abstract or virtual members. ValidateDocument runs the generic
 * property, return/sale, business-transaction and sign checks, then appends the subclass's
 * ValidateDocumentImplementation errors. Cloud work either calls the portal directly in a local
 * environment or writes a file into the cloud service's upload directory and queues it, using the
 * key and secret that SetCloudCredentials replaces. Signing loads certificates lazily, downloading
 * them on first use, and the terminal path needs TrustedFiscalModule set for its PFX password
 * helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security.Certificates;
using Org.BouncyCastle.X509;
using RestSharp;
using NorleZo.Common;
using NorleZo.Common.Cryptography;
using NorleZo.Common.Cryptography.X509Certificates;
using NorleZo.Common.Diagnostics;
using NorleZo.Common.Exceptions;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Reflection;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Constants;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Cloud.AzureBlob.Model.Receipts;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Model.Helper;
using NorleZo.Fiscalisation.Model.Receipts;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using ReceiptMetaData = NorleZo.Fiscalisation.Model.Receipts.ReceiptMetaData;
using User = NorleZo.Fiscalisation.Model.User;
using Parameter = RestSharp.Parameter;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Base class to implement fiscalization modules.
    /// </summary>
    /// <typeparam name="TClientConfiguration">The configuration type used in the module.</typeparam>        
    public abstract class TrustedFiscalModuleImplementationBase<TClientConfiguration, TRequiredAttribute, TCountryProperties> : TrustedFiscalModuleBase, IFiscalModulImplementation, IDocumentInterface, IDisposable
        where TClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
        where TRequiredAttribute : RequiredAttribute
        where TCountryProperties : IFiscalCountryProperties, new()
    {
        #region Fields

        /// <summary>
        /// May be null. GetClientCloudStatus then returns null, CloudMessagesQueued and
        /// CloudMessagesStoragePeriod return 0, and connectors are built without a proxy
        /// configuration.
        /// </summary>
        private readonly CloudService _cloudService;
        /// <summary>
        /// Stored only so the IotService property can expose it; nothing in this class calls it.
        /// </summary>
        private readonly IotService _iotService;

        /// <summary>
        /// api key
        /// </summary>
        protected string CloudApiKey;

        /// <summary>
        /// secret
        /// </summary>
        protected string CloudApiSecret;

        /// <summary>
        /// Set once in the constructor, which throws when the cast fails, so the base code reads it
        /// without null checks.
        /// </summary>
        protected TClientConfiguration ClientConfiguration;

        /// <summary>
        /// Guarded by locking on the dictionary itself in GetLockObjectForClient; this class never
        /// removes entries, so it holds one object per client id ever asked for.
        /// </summary>
        protected Dictionary<Guid, object> LockObjects;

        #endregion

        #region Constructors
        /// <summary>
        /// Typed as Action&lt;TClientConfiguration&gt; although the constructor receives
        /// Action&lt;IFiscalImplementationConfiguration&gt;; the assignment works because Action is
        /// contravariant and TClientConfiguration is a reference type implementing that interface.
        /// </summary>
        private readonly Action<TClientConfiguration> _storeConfiguration;

        /// <summary>
        /// The credentials default to empty strings, which the string.IsNullOrEmpty checks in
        /// UploadDigitalReceipt and the certificate downloads treat as not set until
        /// SetCloudCredentials supplies real values.
        /// </summary>
        protected TrustedFiscalModuleImplementationBase(FiscalClient client, ILogger logger, string logSource, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            : base(client, logger, logSource, storageProvider)
        {
            // Only the store callback is required; without a cloud service every cloud upload of
            // this base returns without doing anything.
            _storeConfiguration = storeConfiguration ?? throw new ArgumentNullException(nameof(storeConfiguration));
            _cloudService = cloudService;
            _iotService = iotService;
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
            LockObjects = new Dictionary<Guid, object>();
            // The as cast yields null both when the client has no implementation configuration and
            // when it is another country's type, so both cases end in the ArgumentException below.
            ClientConfiguration = client.FiscalModulImplementationConfiguration as TClientConfiguration;
            if (ClientConfiguration == null)
                throw new ArgumentException("FiscalClient.FiscalModuleImplementationConfiguration is null or not of correct type for the country.", nameof(client));
        }

        #endregion

        #region Properties
        /// <summary>
        /// Left to each country; GetCountryUnspecificFiscalClientStatus fills the fields that do
        /// not depend on the country.
        /// </summary>
        public abstract FiscalClientStatus FiscalClientStatus { get; }
        public CloudService CloudService => _cloudService;
        public IotService IotService => _iotService;

        /// <summary>
        /// Every read constructs a fresh TCountryProperties through the new() constraint, so no
        /// state is kept between reads and each call in _ValidateReturns works on its own instance.
        /// </summary>
        public TCountryProperties CountryProperties => new TCountryProperties();
        /// <summary>
        /// Goes through the virtual CloudArchiveEnabled, so a subclass can decide from more than
        /// the configuration flag.
        /// </summary>
        public bool CloudArchive => CloudArchiveEnabled(ClientConfiguration);
        IFiscalCountryProperties IFiscalModulImplementation.CountryProperties => new TCountryProperties();

        public bool PerformanceTraceToFile { get; set; }
        #endregion
        /// <summary>
        /// Must be set before terminal signing or DownloadSignatureCertificate, because both ask it
        /// for the certificate password helper; Dispose clears it.
        /// </summary>
        public TrustedFiscalModule TrustedFiscalModule { get; set; }
        /// <summary>
        /// Fetched from the storage provider on every access, so existence checks and stores within
        /// one method may go to separate store instances if the provider hands out new ones.
        /// </summary>
        protected ICertificateStore CertificateStore => FiscalStorageProvider.GetCertificateStore();
        #region Public methods

        /// <summary>
        /// Gets the start document for this fiscalisation client. A start document is normally put at the beginning of a new storage file (each day).
        /// </summary>
        /// <param name="bookDate">The date to be put on the start document</param>
        /// <returns>A start document.</returns>
        public virtual Document GetStartDocument(DateTimeOffset? bookDate = null, User user = null)
        {
            // The start document gets the client id and the country properties of this module,
            // with bookDate and user passed through even when null.
            return Document.CreateStartDocument(Client.UniqueClientId, bookDate, user, CountryProperties);
        }

        public virtual void RestoreByCloudInitializeClient()
        {
        }

        public virtual void CancelErrorDocument(Guid documentGuid)
        {
            // Callers get NotImplementedException unless a subclass overrides this.
            throw new NotImplementedException();
        }

        public virtual List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            throw new NotImplementedException();
        }

        public virtual FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            // The base returns null instead of a response, so callers must handle a null result.
            return null;
        }

        public virtual void DisplayText(string line1, string line2, User user)
        {
        }

        public virtual void OpenDrawer(User user)
        {
        }

        public virtual PaperState PrinterPaperState()
        {
            // Throws NotSupportedException unless a subclass overrides this.
            throw new NotSupportedException("Printer state is not supported in this country.");
        }

        public virtual void UploadPrinterGraphics(string directoryPath, int index)
        {
        }

        #endregion

        #region Implementation of IDocument

        /// <summary>
        /// Gets the document mandatory fields.
        /// </summary>
        /// <param name="t">The type of the receipt</param>
        /// <returns>List of all mandatory receipt fields</returns>
        public virtual IReadOnlyList<string> GetDocumentMandatoryFields(Type t)
        {
            List<string> mandatoryFields = new List<string>();
            // The callback appends the name of each property that ProcessRequiredAttributes
            // reports for the plain RequiredAttribute type, in the order it visits them.
            PropertyValidation.ProcessRequiredAttributes<RequiredAttribute>(t, propertyInfo => { mandatoryFields.Add(propertyInfo.Name); });

            // The read-only wrapper keeps callers from altering the returned list.
            return mandatoryFields.AsReadOnly();
        }

        public int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2)
        {
            // CountryProperties is constructed on each read, so the null-conditional never
            // short-circuits; the result is whatever the country's GetVatIdentification returns
            // for the rate, date and second rate.
            int? vatIdentification = CountryProperties?.GetVatIdentification(vatPercent, requestDate, vatPercent2) ??
                                     null;
            // A missing identification is turned into an exception, so a value is only ever
            // returned when the country properties produced one.
            if (!vatIdentification.HasValue)
            {
                throw new NullReferenceException("Country properties not set.");
            }

            return vatIdentification.Value;
        }

        /// <summary>
        /// Validates the document.
        /// </summary>
        /// <param name="document">The document to check.</param>
        /// <param name="reprintDocument">Only necessary for validation in some implementations</param>
        /// <param name="reprintType">Only necessary for validation in some implementations</param>
        /// <returns>
        /// All <see cref="{T}" /> what did happen in validation provess. If the List is empty the document is valid.
        /// </returns>
        public List<DocumentValidationError> ValidateDocument(Document document, bool reprintDocument = false,
            ReprintType? reprintType = null)
        {
            // Errors accumulate in this list and no check stops the others; an empty list at the
            // end means the document passed every stage.
            List<DocumentValidationError> errorList = new List<DocumentValidationError>();

            // The country's attribute type decides which document properties count as mandatory
            // here.
            errorList.AddRange(document.ValidatePropertiesAbstract<TRequiredAttribute>());

            // Return and sale sign rules run before the Positions null check below.
            _ValidateReturns(document, errorList);

            var itemsList = document.Positions;
            if (itemsList != null)
            {
                // Only positions implementing IBusinessTransactionTypePosition carry a business
                // transaction type, so the filter keeps just those and casts them.
                foreach (var tx in itemsList
                             .Where(w => w is IBusinessTransactionTypePosition)
                             .Cast<IBusinessTransactionTypePosition>())
                {
                    // The inner three-argument call checks the document type and transaction type
                    // against the generic support table from Document; its negated result is the
                    // last argument of the outer call, which checks the country's table and writes
                    // into errorList.
                    Document.CheckDocumentTypeBusinessTransactionType(CountryProperties
                        .DocumentTypeBusinessTransactionTypeSupport, document.DocumentType, tx.BusinessTransactionType,
                        errorList, !Document.CheckDocumentTypeBusinessTransactionType(Document
                            .GetDocumentTypeBusinessTransactionTypeSupport(), document.DocumentType,
                            tx.BusinessTransactionType));
                }

                if (document.GetItemPositions() != null)
                {
                    // Quantity and values must not have opposite signs. Quantity -1 with gross 5
                    // fails; quantity 2 with gross 10 and net -1 fails; quantity -2 with gross -10
                    // and net -8 passes; quantity 0 passes with any values. Each failing position
                    // gives one error naming its position number.
                    errorList.AddRange(document.GetItemPositions().Where(
                        w =>
                            w.Quantity < 0 && (w.GrossValue > 0 || w.NetValue > 0) ||
                            w.Quantity > 0 && (w.GrossValue < 0 || w.NetValue < 0)).Select(s =>
                            new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                                "Position with negative quantity must have negative gross/net value and position with positive quantity must have positive gross/net value",
                                $"Pos: {s.PositionNumber}")));
                }
            }

            // Country-specific errors are appended last, after all generic checks.
            errorList.AddRange(ValidateDocumentImplementation(document, reprintDocument, reprintType));

            return errorList;
        }

        /// <summary>
        /// Implemented by each country; its errors are added to those of ValidateDocument.
        /// </summary>
        protected abstract List<DocumentValidationError> ValidateDocumentImplementation(Document document,
            bool reprintDocument = false, ReprintType? reprintType = null);

        /// <summary>
        /// Validates the fiscal POS.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">document</exception>
        /// <exception cref="System.ArgumentException">FiscalClient of document not set.</exception>
        public virtual List<DocumentValidationError> ValidateFiscalClient(Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            // Checked before any validation because every following step reads
            // document.FiscalClient.
            if (document.FiscalClient == null)
                throw new ArgumentException(@"FiscalClient of document not set.");

            List<ValidationError> errorList = new List<ValidationError>();

            errorList.AddRange(document.FiscalClient.Validate(false));
            // Country-specific client properties are checked only when the module uses a subclass
            // of RequiredAttribute; with the plain attribute only the generic client validation
            // runs.
            if (typeof(TRequiredAttribute) != typeof(RequiredAttribute))
            {
                errorList.AddRange(document.FiscalClient.ValidateCountrySpecificProperty<TRequiredAttribute>());
            }

            // Each client error keeps its level, text and source and is reported at document
            // level.
            return errorList.Select(s =>
                new DocumentValidationError(s.ErrorLevel, DocumentLevel.Document,
                    s.ErrorText, s.ErrorSource)).ToList();
        }

        public abstract NorleZo.Fiscalisation.FiscalResponse InitializeClient(Document startDocument);

        public virtual void MigrateClient(string serviceUrl, string param1 = null, string param2 = null,
            string param3 = null, string param4 = null, string param5 = null)
        {
            // Throws NotSupportedException unless a subclass overrides this.
            throw new NotSupportedException("Function is not supported in this country.");
        }

        public virtual void MigrateClientFile(string importFile, string param1 = null, string param2 = null,
            string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotSupportedException("Function is not supported in this country.");
        }

        /// <summary>
        /// Modules without a device to close return the empty response.
        /// </summary>
        public virtual FiscalResponse DecommissionClient(Document endDocument)
        {
            return GetEmptyFiscalResponse();
        }
        public abstract FiscalResponse CancelDocument(Document document);
        public abstract FiscalResponse CreateDocument(DocumentType documentType);
        public abstract FiscalResponse StoreDocument(Document document);
        public abstract string GetUniqueCashRegisterId();

        /// <summary>
        /// Gets a empty FiscalResponse object used after exception
        /// </summary>
        /// <returns>An empty FiscalResponse</returns>
        protected abstract FiscalResponse GetEmptyFiscalResponse();

        /// <summary>
        /// Validates the audit log.
        /// </summary>
        /// <param name="auditLogEntry">The audit log entry.</param>
        /// <returns>A validation resulting in an empty list is valid.</returns>
        public virtual List<ValidationError> ValidateAuditLog(AuditLogEntry auditLogEntry)
        {
            // Null is rejected first; beyond that the base accepts every entry by returning an
            // empty list.
            if (auditLogEntry == null)
                throw new ArgumentNullException(nameof(auditLogEntry));

            return new List<ValidationError>();
        }
        #endregion

        #region Cloud service

        public void SetCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            if (_cloudService != null)
            {
                // The cloud service gets the new pair for this client id before the fields change.
                _cloudService.SetCloudCredentials(Client.UniqueClientId, cloudApiKey, cloudApiSecret);
            }

            // These fields are read by later uploads, portal calls and certificate downloads, so
            // the new pair applies from the next call on.
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;

            // Called after the fields are updated, so an override sees the new key and secret.
            OnCloudCredentialsSet();
        }

        protected virtual void OnCloudCredentialsSet()
        {
        }

        private void _CallPortalApiWithCloudFunctionCall(CloudFunctionCall functionCall)
        {
            // Kept outside the try so the catch can name the call; if Authenticate throws, both
            // are still empty and the log shows an empty method and URL.
            string relativeUrl = string.Empty;
            string method = string.Empty;
            try
            {
                using (var cloudConnector =
                       new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))

                {
                    // Each call opens its own authenticated session with the current key and
                    // secret and signs out afterwards.
                    cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);
                    relativeUrl = functionCall.FunctionRelativeUrl;
                    method = functionCall.Method.ToString();

                    // The response of the request is discarded.
                    cloudConnector.RestRequest(functionCall.Method, functionCall.FunctionRelativeUrl,
                        functionCall.Body, (request, client) => client.Execute(request, functionCall.Method),
                        functionCall.RestSharpParameters);
                    cloudConnector.SignOut();
                }
            }
            catch (Exception e)
            {
                // Every exception is logged as critical and swallowed, so the caller cannot tell
                // whether the portal call succeeded.
                _logger.LogCritical(e, $"Error calling cloud function '{method} {relativeUrl}'.");
            }
        }
        #endregion
        #region Cloud functions
        public void CallBufferedCloudFunction(CloudFunctionCall functionCall)
        {
            if (functionCall == null)
                throw new ArgumentNullException(nameof(functionCall));
            
            // In a local environment the call runs synchronously and needs no cloud service;
            // otherwise the call is stored as a file and handed to the upload queue.
            if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Local)
            {
                // if executed from fiscal console local to local portal call this function directly
                _CallPortalApiWithCloudFunctionCall(functionCall);

            }
            else
            {
                // Without a cloud service a non-local call is dropped without any error.
                if (CloudService == null) return;

                // The file name comes from the function call itself, inside this client's
                // temporary upload directory.
                var filenamePath = Path.Combine(CloudService.GetLocalClientTempUploadDirectory(Client.UniqueClientId),
                    functionCall.GetFilename());

                // The JSON file is written before AddNewFile so it exists when the queue is told
                // about it; no credential check is made here, unlike UploadDigitalReceipt.
                FileOperation.WriteAllTextWithoutBuffering(filenamePath, Newtonsoft.Json.JsonConvert.SerializeObject(functionCall));

                CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret,
                    "NOT USED",
                    filenamePath);
            }
        }
        #endregion Cloud functions

        #region DigitalReceipt
        /// <summary>
        /// Uploads the digital receipt.
        /// </summary>
        /// <param name="receiptData">The receipt data.</param>
        /// <param name="file">The file.</param>
        /// <exception cref="ArgumentNullException">
        /// receiptData
        /// or
        /// file
        /// </exception>
        public void UploadDigitalReceipt(NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData receiptData,
            Stream file)
        {
            if (receiptData == null)
                throw new ArgumentNullException(nameof(receiptData));

            if (file == null)
                throw new ArgumentNullException(nameof(file));

            // Without a cloud service nothing is written and nothing is queued.
            if (CloudService == null) return;

            // Both files share this millisecond timestamp, so the data file and the PDF differ
            // only in the file type constant of their names.
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            var filenamePath =
                Path.Combine(CloudService.GetLocalClientTempUploadDirectory(Client.UniqueClientId),
                    string.Format(CloudStoreConstants.FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, "R", timestamp,
                        CloudConstants.FS_DIGITALRECEIPT_FILETYPE_DATA));

            var pdfFilenamePath =
                Path.Combine(CloudService.GetLocalClientTempUploadDirectory(Client.UniqueClientId),
                    string.Format(CloudStoreConstants.FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, "R", timestamp,
                        CloudConstants.FS_DIGITALRECEIPT_FILETYPE_PDF));

            FileOperation.WriteAllTextWithoutBuffering(filenamePath, Newtonsoft.Json.JsonConvert.SerializeObject(receiptData));
            // CreateNew throws when a file with this name already exists instead of overwriting
            // it.
            using (FileStream fileStream = File.Open(pdfFilenamePath, FileMode.CreateNew, FileAccess.Write,
                       FileShare.None))
            {
                // Copies from the stream's current position to its end; the caller keeps ownership
                // of the stream, which is not closed here.
                file.CopyTo(fileStream);
            }

            // Checked only after both files are written, so with missing credentials the files
            // stay on disk but are not queued.
            if (string.IsNullOrEmpty(CloudApiKey) || string.IsNullOrEmpty(CloudApiSecret))
            {
                _logger.LogInformation(
                    "CloudApiKey/secret not set for this client, file is stored but not uploaded.");
                return;
            }

            // Only the JSON path is passed to the queue; the PDF lies next to it under the same
            // timestamp.
            CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret,
                "DigitalReceiptStore",
                filenamePath);
        }
        #endregion DigitalReceipt
        #region Data Management

        /// <summary>
        /// Adds a audit log entry to the market specific storage.
        /// </summary>
        /// <param name="auditLogEntry">The audit log entry.</param>
        /// <param name="ensureRecordDateTimeAscending"></param>
        /// <returns>An empty fiscal response.</returns>
        public virtual FiscalResponse AddAuditLog(AuditLogEntry auditLogEntry, out bool ensureRecordDateTimeAscending)
        {
            // The base stores nothing; it only tells the caller to enforce ascending record times
            // unless the configuration disables that check, and returns an empty response.
            ensureRecordDateTimeAscending = !ClientConfiguration.DisableAuditLogDateCheck;

            return GetEmptyFiscalResponse();
        }

        #endregion

        #region Configuration Management

        /// <summary>
        /// A hint for configuration changes from outside
        /// </summary>
        public virtual void ConfigurationChanged(bool manual)
        {
        }

        #endregion

        #region Diagnostics

        /// <summary>
        /// Logs the counter's trace at trace level and, with PerformanceTraceToFile set, appends it
        /// to performance.trace in the client storage folder.
        /// </summary>
        public void WritePerformanceTrace(string performanceCounterId)
        {
            var trace = PerformanceCounter.GetTraceLog(performanceCounterId);
            // An empty or missing trace is neither logged nor written.
            if (string.IsNullOrEmpty(trace)) return;
            _logger.LogTrace(trace);

            // Each line is the local time as yyyyMMddHHmmssfff, a semicolon, the trace text and a
            // newline.
            if (PerformanceTraceToFile)
                File.AppendAllText(Path.Combine(GetClientStoragePath(), "performance.trace"),
                    $"{DateTime.Now:yyyyMMddHHmmssfff};{trace}\n");

        }
        #endregion

        #region Configuration Management

        /// <summary>
        /// Gets the signature certificate from the online resource.
        /// </summary>
        /// <exception cref="NorleZo.Fiscalisation.Provider.FileAlreadyExistsException"></exception>
        public void DownloadSignatureCertificate(bool overWrite = false)
        {
            // Without credentials no request is made; the caller gets InvalidOperationException.
            if (string.IsNullOrEmpty(CloudApiKey) || string.IsNullOrEmpty(CloudApiSecret))
            {
                throw new InvalidOperationException(
                    "Cloud connection not possible, cannot download digital certificate from cloud.");
            }

            // Getting the file name also creates the certificates directory when it is missing.
            var filenamePath = GetTerminalSignatureCertificateFilename();

            // An existing file is kept unless overWrite is set.
            if (File.Exists(filenamePath) && !overWrite)
                throw new Provider.FileAlreadyExistsException(filenamePath,
                    "Certificate file for signature already exists.");


            using (
                var cloudConnector =
                    new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))

            {
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

                // The terminal certificate is requested by license consumer id and client id as
                // one base64 PFX string.
                var certificateBase64 =
                    cloudConnector.Get<string>($"configuration/signature/{Client.LicenseConsumerId}/{Client.UniqueClientId}");
                // The session is closed before the certificate is checked, so a failed check does
                // not leave it open.
                cloudConnector.SignOut();

                if (string.IsNullOrEmpty(certificateBase64))
                    throw new CertificateException("Certificate string from cloud was empty.");

                // Opening the PFX with the password helper from TrustedFiscalModule checks that
                // the download is usable before anything is written.
                var certificate =
                    X509CertificateGenerator.GetCertificateEntryFromPfx(certificateBase64, "TerminalCert",
                        TrustedFiscalModule.GetCertificateSecHelper(Client.UniqueClientId), out var key);

                // A certificate outside its notBefore/notAfter window is rejected and any existing
                // file stays untouched.
                if (!certificate.Certificate.IsValidNow)
                    throw new CertificateException("Certificate is not valid (notAfter/notBefore).");

                // The decoded PFX bytes are written; GetSignatureInterface re-encodes them to
                // base64 when reading.
                File.WriteAllBytes(filenamePath, Convert.FromBase64String(certificateBase64));
            }
        }

        /// <summary>
        /// Same flow as DownloadSignatureCertificate, but keyed only by license consumer id, with
        /// no parsing or validity check before the file is written.
        /// </summary>
        public void DownloadOrganizationSignatureVerifyCertificate(bool overWrite = false)
        {
            if (string.IsNullOrEmpty(CloudApiKey) ||
                string.IsNullOrEmpty(CloudApiSecret))
            {
                throw new InvalidOperationException(
                    "Cloud connection not possible, cannot download digital certificate from cloud.");
            }

            // Getting the file name also creates the certificates directory when it is missing.
            var filenamePath = GetOrganizationSignatureCertificateFilename();

            if (File.Exists(filenamePath) && !overWrite)
                throw new Provider.FileAlreadyExistsException(filenamePath,
                    "Certificate file for signature already exists.");

            using (
                var cloudConnector =
                    new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))

            {
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

                // The organization certificate is requested by license consumer id alone.
                var certificateBase64 = cloudConnector.Get<string>($"configuration/signature/{Client.LicenseConsumerId}");

                cloudConnector.SignOut();

                if (string.IsNullOrEmpty(certificateBase64))
                {
                    throw new CertificateException("Certificate string from cloud was empty.");
                }

                File.WriteAllBytes(filenamePath, Convert.FromBase64String(certificateBase64));
            }
        }

        /// <summary>
        /// certificateName picks the certificate in the store and the query; certificateUrl
        /// replaces the default relative URL when not empty.
        /// </summary>
        public void DownloadExternalCertificate(string certificateName = null, bool overWrite = false, string certificateUrl = "")
        {
            if (string.IsNullOrEmpty(CloudApiKey) ||
                string.IsNullOrEmpty(CloudApiSecret))
            {
                throw new InvalidOperationException(
                    "Cloud connection not possible, cannot download digital certificate from cloud.");
            }

            // Existence in the store is checked only when overWrite is false; a null name is
            // passed to the store as is.
            if (!overWrite && CertificateStore.CertificateExists(certificateName))
            {
                throw new AlreadyExistsException("Certificate '" + certificateName +
                                                 "' for signature already exists.");
            }

            using (var cloudConnector = new CloudConnector(_logger, _logSource, CloudService?.ProxyConfiguration))
            {
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

                Certificate certificate;
                
                // Four request shapes: with no name and no URL the default client path is used; a
                // name adds a certificateName query parameter; a URL replaces the path. For
                // example, name X and no URL gives configuration/certificate/{client
                // id}?certificateName=X.
                if (string.IsNullOrEmpty(certificateName))
                {
                    if (string.IsNullOrEmpty(certificateUrl))
                    {
                        certificate = cloudConnector.Get<Certificate>($"configuration/certificate/{Client.UniqueClientId}");
                    }
                    else
                    {                        
                        certificate = cloudConnector.Get<Certificate>(certificateUrl);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(certificateUrl))
                    {
                        certificate = cloudConnector.Get<Certificate>(
                            $"configuration/certificate/{Client.UniqueClientId}",
                            new Parameter("certificateName", certificateName, ParameterType.QueryString));
                    }
                    else
                    {
                        certificate = cloudConnector.Get<Certificate>(certificateUrl,
                            new Parameter("certificateName", certificateName, ParameterType.QueryString));
                    }
                }
                // SignOut runs only when the request returns; if Get throws, the using block still
                // disposes the connector.
                cloudConnector.SignOut();
                // A null result throws, and the message shows Default when no name was given.
                if (certificate == null)
                {
                    throw new CertificateException("Certificate from cloud was null (searched for certificate with name: '" + 
                                                   (certificateName ?? "Default") + "').");
                }

                // Stored under the given name, which may be null for the default certificate.
                CertificateStore.StoreCertificate(certificate, certificateName);
            }
        }

        /// <summary>
        /// Uses either the terminal PFX or a named certificate from the store; both paths may
        /// download the certificate first.
        /// </summary>
        public string SignData(byte[] data, bool external = false, string certificateName = null, bool useBase64Encoding = false, string signerAlgorithm = null)
        {
            ISignatureInterface signatureInterface;
            if (!external)
            {
                signatureInterface = GetSignatureInterface();
            }

            else
            {
                signatureInterface = GetExternalCertificateSignatureInterface(certificateName);
            }

            // The base64 flag and signer algorithm are passed through unchanged.
            return signatureInterface.SignData(data, useBase64Encoding, signerAlgorithm);
        }

        /// <summary>
        /// Chooses the certificate the same way as SignData, so the same external flag and name
        /// select the same certificate.
        /// </summary>
        public bool VerifySignature(byte[] data, string signature, bool external = false, string certificateName = null, string signerAlgorithm = null)
        {
            ISignatureInterface signatureInterface;
            if (!external)
            {
                signatureInterface = GetSignatureInterface();
            }
            else
            {
                signatureInterface = GetExternalCertificateSignatureInterface(certificateName);
            }

            return signatureInterface.VerifySignature(data, signature, false, signerAlgorithm);
        }

        /// <summary>
        /// Only the reference to TrustedFiscalModule is cleared; after this, terminal signing and
        /// certificate download cannot reach the password helper.
        /// </summary>
        public virtual void Dispose()
        {
            TrustedFiscalModule = null;
        }

        /// <summary>
        /// Stores the external certificate.
        /// </summary>
        /// <param name="pfxStream">The PFX stream.</param>
        /// <param name="pfxPassword">The PFX password.</param>
        /// <param name="overwrite">Force overwriting certificate, if a certificate with the name already exists</param>
        /// <param name="certificateName">The certificate Name</param>
        /// <exception cref="System.ArgumentNullException">pfxStream</exception>
        public void StoreExternalCertificate(Stream pfxStream, string pfxPassword, bool overwrite = false,
            string certificateName = null)
        {
            if (pfxStream == null)
                throw new ArgumentNullException(nameof(pfxStream));
            // An empty password is rejected with ArgumentNullException as well.
            if (string.IsNullOrEmpty(pfxPassword))
                throw new ArgumentNullException(nameof(pfxPassword));

            // The store decides, using the overwrite flag, whether an existing certificate with
            // this name may be replaced.
            CertificateStore.StoreCertificate(pfxStream, pfxPassword, overwrite, certificateName);
        }

        public virtual bool? GetClosingNecessary(out DateTimeOffset? lastClosingDateInterval,
            DateTimeOffset? checkTime = null)
        {
            // The base has no closing rule and returns null for both the answer and the date, so
            // callers must handle null.
            lastClosingDateInterval = null;
            return null;
        }
        public ReceiptMetaData MapDocumentToReceiptMetaData(Document document, Guid documentGuid)
        {
            // Builds the local receipt metadata for the document and its guid.
            return Entities.Mapper.MapDocumentToReceiptMetaData(document, documentGuid);
        }

        public NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData MapReceiptMetaDataToCloudReceiptMetaData(ReceiptMetaData receiptMetaData)
        {
            // Adds the client's company, store and terminal numbers and company name; the base URL
            // is null when the client has no digital receipt or offline configuration.
            return Entities.Mapper.MapReceiptMetaDataToCloudReceiptMetaData(receiptMetaData, Client.CompanyNumber,
                Client.StoreNumber,
                Client.TerminalNumber, Client.CompanyName,
                Client.DigitalReceipt?.OfflineConfiguration?.CloudBaseUrl);
        }

        public NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData MapDocumentToCloudReceiptMetaData(Document document, Guid documentGuid)
        {
            // Chains the two mappings: document to local metadata, then local metadata to cloud
            // metadata.
            return MapReceiptMetaDataToCloudReceiptMetaData(MapDocumentToReceiptMetaData(document, documentGuid));
        }
        #endregion

        public virtual ElectronicPaymentResponse Pay(ElectronicPayment paymentData)
        {
            // Throws NotImplementedException unless a subclass overrides this.
            throw new NotImplementedException();
        }

        public virtual void CloudConnectFiscalModuleImplementation()
        {
        }

        public virtual ClientStatusData GetClientStatus()
        {
            // Each sub-status may be null: cloud without a cloud service, storage without a
            // provider or any document, authority communication without a status report.
            var data = new ClientStatusData
            {
                TerminalId = Client.UniqueClientId,
            };

            data.ClientCloudStatus = GetClientCloudStatus();
            data.ClientStorageStatus = GetClientStorageStatus();
            data.ClientACStatus = GetClientACStatus();
            // Local time of this machine, not UTC.
            data.ClientDateTime = DateTime.Now;

            return data;
        }

        public virtual void ReportAfterConfigurationPush()
        {
        }

        #region Protected methods

        protected virtual bool CloudArchiveEnabled(TClientConfiguration clientConfiguration)
        {
            return clientConfiguration.CloudArchive;
        }

        protected virtual ISignatureInterface GetSignatureInterface()
        {
            // Getting the file name also creates the certificates directory when it is missing.
            var certFileName = GetTerminalSignatureCertificateFilename();

            // The first use downloads the certificate, which needs cloud credentials.
            if (!File.Exists(certFileName))
                DownloadSignatureCertificate();

            // export base 64 from file ... (on cloud it is encoded base 64 in json)
            string certificateBase64;
            using (FileStream sourceStream = File.OpenRead(certFileName))
            {
                using (var ms = new MemoryStream())
                {
                    sourceStream.CopyTo(ms);
                    certificateBase64 = Convert.ToBase64String(ms.ToArray());
                }
            }

            // Parsed the same way as after a download, to check the validity window of the stored
            // file.
            var certificate =
                X509CertificateGenerator.GetCertificateEntryFromPfx(certificateBase64, "TerminalCert",
                    TrustedFiscalModule.GetCertificateSecHelper(Client.UniqueClientId), out var key);

            // An expired or not yet valid certificate triggers a forced download; that download
            // throws if the new certificate is not valid either, leaving the old file in place.
            if (!certificate.Certificate.IsValidNow)
            {
                // overwrite certificate
                DownloadSignatureCertificate(true);
            }

            // The file is opened again so a certificate just replaced above is used; the stream
            // closes when the constructor returns, so the interface has to read what it needs
            // during construction.
            using (FileStream sourceStream = File.OpenRead(certFileName))
            {
                return new X509SignatureInterface(sourceStream, "TerminalCert",
                    TrustedFiscalModule.GetCertificateSecHelper(Client.UniqueClientId));
            }
        }

        protected virtual ISignatureVerifyInterface GetOrganizationSignatureVerifyInterface()
        {
            // Getting the file name also creates the certificates directory when it is missing.
            var certFileName = GetOrganizationSignatureCertificateFilename();
            // The first use downloads the organization certificate, which needs cloud credentials.
            if (!File.Exists(certFileName))
                DownloadOrganizationSignatureVerifyCertificate();

            // BouncyCastle's parser reads the stored certificate; unlike the terminal path no
            // validity check is made.
            X509CertificateParser certParser = new X509CertificateParser();
            var cert
                = certParser.ReadCertificate(File.ReadAllBytes(certFileName));
            return new X509SignatureVerifyInterface(cert);
        }

        protected virtual ISignatureInterface GetExternalCertificateSignatureInterface(string certificateName = null, string certificateAlias = null)
        {
            // A missing certificate is downloaded from the default URL without overwrite; the
            // alias is only passed to the store.
            if (!CertificateStore.CertificateExists(certificateName))
                DownloadExternalCertificate(certificateName);


            return CertificateStore.GetSignatureInterface(certificateName, certificateAlias);
        }

        protected System.Security.Cryptography.X509Certificates.X509Certificate2 GetExternalCertificate(string certificateName = null)
        {
            // Same lazy download as GetExternalCertificate's signing counterpart, but returns the
            // certificate itself.
            if (!CertificateStore.CertificateExists(certificateName))
                DownloadExternalCertificate(certificateName);

            return CertificateStore.GetCertificate(certificateName);
        }

        protected object GetLockObjectForClient(Guid clientId)
        {
            // Access to the dictionary is serialized, so each client id gets exactly one lock object.
            lock (LockObjects)
            {
                if (!LockObjects.ContainsKey(clientId))
                    LockObjects.Add(clientId, new object());

                // Callers lock on the returned object, so every caller for the same client id
                // serializes on one instance.
                return LockObjects[clientId];
            }

        }

        protected virtual TimeZoneInfo GetTimeZoneInfoForModule()
        {
            // Throws NotImplementedException unless a subclass overrides this.
            throw new NotImplementedException();
        }

        protected virtual ClientStorageStatusData GetClientStorageStatus()
        {
            var data = new ClientStorageStatusData();
            var storageProvider = FiscalStorageProvider?.DocumentStorageProvider;
            if (storageProvider == null)
                return null;

            // With no stored document the storage status is null rather than empty.
            var document = storageProvider.GetLastDocument(false);
            if (document == null)
                return null;

            // DateTime drops the offset of the book date and keeps its clock time.
            data.LastDocumentDate = document.BookDate.DateTime;
            data.LastDocumentGuid = document.DocumentGuid;

            // Null when the storage has no closing date.
            data.LastEoDDocumentDate = storageProvider.GetLastClosingDateTime()?.DateTime;

            return data;
        }

        protected virtual ClientCloudStatusData GetClientCloudStatus()
        {
            if (_cloudService == null)
                return null;

            var data = new ClientCloudStatusData();
            // Number of files the cloud service still has queued.
            data.DocumentsQueueCount = _cloudService.QueuedFiles;

            var fileExceptions = _cloudService.LastFileExceptions;
            // The hanging document is the file of the most recent failure by UTC time; with
            // failures at 10:00 and 10:05 UTC, the 10:05 file's name is reported.
            if (fileExceptions.Count > 0)
            {
                var lastFileError = fileExceptions.Values.OrderByDescending(v => v.UtcDate).FirstOrDefault();
                if (lastFileError != null)
                {
                    data.HangingDocument = Path.GetFileName(lastFileError.FilenamePath);
                }
            }

            return data;
        }

        protected virtual ClientACStatusData GetClientACStatus()
        {
            // The base property is null, so this status is null unless a subclass supplies a
            // report.
            var provider = AuthorityCommunicationStatusReport;
            if (provider == null)
                return null;

            var data = new ClientACStatusData
            {
                ACQueuedDocumentCount = provider.GetQueuedDocumentCount(),
                ACSentDocumentCount = provider.GetSentDocumentCount(),
                ACHasLastFinishedDocumentError = provider.HasLastFinishedDocumentError()
            };

            return data;
        }

        /// <summary>
        /// Never assigned in this class, so it stays null unless a subclass overrides it.
        /// </summary>
        protected virtual IAuthorityCommunicationStatusReport AuthorityCommunicationStatusReport { get; }

        protected int CloudMessagesQueued
        {
            get
            {
                if (_cloudService == null)
                    return 0;

                // Counts files in tempcloud under the client storage path, not in the cloud
                // service's upload directory.
                var path = Path.Combine(this.GetClientStoragePath(), "tempcloud");

                if (!Directory.Exists(path))
                    return 0;

                // Files with the .tkn extension are not counted; a.json, b.json and c.tkn give 2.
                return Directory.GetFiles(path).Where(f => Path.GetExtension(f) != ".tkn").Count();
            }

        }

        protected int CloudMessagesStoragePeriod
        {
            get
            {
                if (_cloudService == null)
                    return 0;

                var path = Path.Combine(GetClientStoragePath(), "tempcloud");
                if (!Directory.Exists(path))
                    return 0;

                var directory = new DirectoryInfo(path);

                // Picks the oldest non-.tkn file by creation time.
                var oldestFile = (directory.GetFiles().Where(f => Path.GetExtension(f.FullName) != ".tkn").OrderBy(o => o.CreationTime)).FirstOrDefault();

                // oldest file in cloud path , or 0 if no file is in the path

                return oldestFile != null ? Convert.ToInt32(Math.Round(DateTime.Now.Subtract(oldestFile.CreationTime).TotalMinutes, 0)) : 0;
            }
        }

        /// <summary>
        /// Gets the FiscalClientStatus (terminal status) of the client application. A few status properties are covered by the base class. 
        /// The specific implementation status needs to be appended by the module implementations.
        /// </summary>
        /// <returns></returns>
        protected FiscalClientStatus GetCountryUnspecificFiscalClientStatus()
        {
            // Alert and Online start as false; country modules set their own values after calling
            // this.
            var status = new FiscalClientStatus();

            status.StoreNumber = Client.StoreNumber;
            status.TerminalNumber = Client.TerminalNumber;

            // The first VAT number identification is used when there are several. With none, VatNumber
            // stays unset.
            status.VatNumber = Client.CompanyVatNumber;

            status.FiscalCountry = Client.FiscalCountry;

            // GetType() gives the concrete module, so a subclass in another assembly reports its
            // own assembly version.
            status.FiscalSoftwareVersion = GetType().Assembly.GetName().Version.ToString();

            // Both cloud counters read the tempcloud folder on each call and are 0 without a cloud
            // service or folder.
            status.CloudMessagesQueued = CloudMessagesQueued;

            status.CloudMessagesStoragePeriod = CloudMessagesStoragePeriod;

            status.Alert = false;
            status.Online = false;

            return status;
        }

        protected virtual void StoreConfiguration(TClientConfiguration configuration)
        {
            // Forwards the typed configuration to the callback given to the constructor.
            _storeConfiguration(configuration);
        }

        protected string GetTerminalSignatureCertificateFilename()
        {
            // Side effect: the certificates directory is created even when the caller only checks
            // whether the file exists.
            var fileName = Path.Combine(GetClientStoragePath(), "certificates",
                "terminalSignatureCertificate.pfx");

            if (Directory.Exists(Path.GetDirectoryName(fileName)) == false)
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            return fileName;
        }

        protected string GetOrganizationSignatureCertificateFilename()
        {
            // Same as the terminal path, with a .cer file.
            var fileName = Path.Combine(GetClientStoragePath(), "certificates",
                "organizationSignatureCertificate.cer");

            if (Directory.Exists(Path.GetDirectoryName(fileName)) == false)
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            return fileName;
        }

        /// <summary>
        /// File for End of day.
        /// </summary>
        /// <returns>List of files.</returns>
        public virtual List<FileDto> GetAllEndOfDayFileList()
        {
            // Throws NotSupportedException unless a subclass overrides this.
            throw new NotSupportedException("Function is not supported in this country.");
        }

        /// <summary>
        /// Uploads the end of day files to the cloud.
        /// </summary>
        public virtual void UploadEodFilesToCloud(IEnumerable<FileDto> files)
        {
            throw new NotSupportedException("Function is not supported in this country.");
        }
        #endregion

        #region Private methods

        private void _ValidateReturns(Document document, List<DocumentValidationError> errorList)
        {
            // Order cash-out, exit and entry documents skip every return and reference check
            // below.
            if (document.DocumentType.In(DocumentType.OrderCashOut, DocumentType.Exit, DocumentType.Entry))
            {
                // no check for this kind of transactions
                return;
            }

            // Redeemed positions are excluded from the sign checks by position number.
            var redeemedPositions = new HashSet<int>();
            foreach (var redeemedPosition in document.GetRedeemedPositions())
            {
                redeemedPositions.Add(redeemedPosition.PositionNumber);
            }

            // Signs of the tax positions' gross amounts are compared with zeros ignored; more than
            // one distinct sign is an error. Amounts +19 and -7 give signs 1 and -1 and fail; +19
            // and 0 give only 1 and pass.
            if (CountryProperties.ReturnAndSaleBehavior == ReturnAndSaleBehavior.MixSalesAndReturnOnTaxPositions)
            {
                if (document.GetTaxPositions(true,
                        tp => !redeemedPositions.Contains(tp.PositionNumber),
                        CountryProperties.NetValuePositionCalculation)
                    .Select(s => Math.Sign(s.GrossAmount)).Distinct().Where(w => w != 0)
                    .Count() > 1)
                {
                    errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                        "It is not allowed to mix up return and sale on different vat rates in one receipt.", ""));
                }
            }
            else if (CountryProperties.ReturnAndSaleBehavior == ReturnAndSaleBehavior.MixSalesAndReturnPositions)
            {
                // Same sign rule, applied to the gross values of item and booking positions
                // together instead of tax positions.
                if ((from s in (from ip in document.GetItemPositions().Where(ip => !redeemedPositions.Contains(ip.PositionNumber)).Cast<IVatPosition>()
                                    .Concat(document.GetBookingPositions().Cast<IVatPosition>().Where(vp => !redeemedPositions.Contains(vp.PositionNumber)))
                                    select Math.Sign(ip.GrossValue)).Distinct() where s != 0 select s).Count() > 1)
                {
                    errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                        "It is not allowed to mix up return and sale positions in one receipt.", ""));
                }
            }
            else if (CountryProperties.ReturnAndSaleBehavior == ReturnAndSaleBehavior.NoReturnAllowed)
            {
                // Goods receipts are exempt; any other document fails on a negative tax gross or
                // net amount, or on an item with negative quantity or gross value.
                if (document.DocumentType != DocumentType.GoodReceipt)
                {
                    if (document.GetTaxPositions(true,
                            tp => !redeemedPositions.Contains(tp.PositionNumber),
                            CountryProperties.NetValuePositionCalculation)
                            .Any(a => a.GrossAmount < 0 || a.NetAmount < 0) ||
                        document.GetItemPositions().Where(ip => !redeemedPositions.Contains(ip.PositionNumber)).Any(a =>
                            a.Quantity < 0 || a.GrossValue < 0))
                    {
                        errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                            "It is not allowed to return items or have negative tax value in this country.",
                            ""));
                    }
                }
            }

            // Under the single-reference rule the document reference and every position reference
            // are collected and must all equal the first one.
            if (CountryProperties.ReturnReferenceBehavior == ReturnReferenceBehavior.Single)
            {
                var referenceList = new List<DocumentReference>();
                if (document.DocumentReference != null)
                    referenceList.Add(document.DocumentReference);

                // Positions may be null, as in ValidateDocument, which checks for null first.
                if (document.Positions != null)
                    referenceList.AddRange(document.Positions.Where(w => w.PositionReference != null)
                        .Select(s => s.PositionReference));

                // With one reference or none there is nothing to compare.
                if (referenceList.Count > 1)
                {
                    for (int i = 1; i < referenceList.Count; i++)
                    {
                        // References are compared with Equals; a document referencing A with
                        // positions referencing A and B fails.
                        if (!referenceList[i].Equals(referenceList[0]))
                        {
                            errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Multiple document reference not allowed according to fiscal country regulations.", ""));
                            // Stops at the first mismatch, so at most one reference error is
                            // added.
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
