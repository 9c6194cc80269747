/*
 * Abstract base for a country-specific fiscal module. The constructor casts the client's
 * implementation configuration to the country's configuration type and rejects a mismatch;
 * subclasses supply the VAT definitions, the document types and the document lifecycle. Cloud
 * uploads are buffered: each one is written as a file into a "tempcloud" folder under the cloud
 * service's base path and the client id, then handed to the cloud service through AddNewFile. The
 * two queue properties read a "tempcloud" folder under GetClientStoragePath() and ignore ".tkn"
 * files. Without a cloud service, the upload methods return without writing and both queue values
 * are 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using NorleZo.Cloud.AzureBlob.Model.Receipts;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

using static NorleZo.Fiscalisation.Constants.CloudStoreConstants;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    ///     Implementation for trusted fiscal module with further fiscal system interface requirements
    /// </summary>
    /// <typeparam name="TClientConfiguration"> Configuration for the client. </typeparam>
    public abstract class TrustedFiscalModuleImplementationBase<TClientConfiguration, TRequiredAttribute> : TrustedFiscalModuleBase, IFiscalModulImplementation, IDocumentInterface
        where TClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
        where TRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Optional. When null, cloud uploads are skipped, the queue properties report 0 and
        /// SetCloudCredentials only updates the local fields.
        /// </summary>
        private readonly CloudService _cloudService;

        /// <summary>
        /// These credentials are passed to AddNewFile on every buffered upload, and
        /// SetCloudCredentials replaces them.
        /// </summary>
        protected string CloudApiKey;
        protected string CloudApiSecret;

        /// <summary>
        /// Not null once the constructor has finished, because the constructor throws when the cast
        /// fails.
        /// </summary>
        protected TClientConfiguration ClientConfiguration;
        /// <summary>
        /// Persistence callback, not null after construction. Action&lt;in T&gt; is contravariant,
        /// so the constructor's Action&lt;IFiscalImplementationConfiguration&gt; can be assigned
        /// here because TClientConfiguration implements that interface.
        /// </summary>
        private readonly Action<TClientConfiguration> _storeConfiguration;

        public abstract IReadOnlyList<Vat> AvailableVatDefinitions { get; }

        public abstract IReadOnlyList<DocumentType> SupportedDocumentTypes { get; }
        public abstract IReadOnlyList<DocumentType> ProcessingDocumentTypes { get; }

        public abstract FiscalClientStatus FiscalClientStatus { get; }

        public abstract FiscalResponse InitializeClient(Document startDocument);

        public abstract FiscalResponse DecommissionClient(Document endDocument);

        public abstract FiscalResponse CancelDocument(Document document);

        public abstract FiscalResponse CreateDocument(DocumentType documentType);

        public abstract Vat GetTaxFreeVat();

        public abstract FiscalResponse StoreDocument(Document document);

        public abstract List<DocumentValidationError> ValidateDocument(Document document);

        public abstract string GetUniqueCashRegisterId();

        /// <summary>
        /// Runs the base constructor first, then throws ArgumentNullException for a missing
        /// storeConfiguration callback and ArgumentException when the client's configuration does
        /// not match TClientConfiguration.
        /// </summary>
        protected TrustedFiscalModuleImplementationBase(FiscalClient client, ILogger logger, string logSource, Action<IFiscalImplementationConfiguration> storeConfiguration, string storageBasePath = "", CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "")
            : base(client, logger, logSource, storageBasePath)
        {
            _storeConfiguration = storeConfiguration ?? throw new ArgumentNullException(nameof(storeConfiguration));
            _cloudService = cloudService;
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
            // The 'as' cast yields null for a configuration of the wrong type, so a missing
            // configuration and a wrong type end in the same exception.
            ClientConfiguration = client.FiscalModulImplementationConfiguration as TClientConfiguration;
            if (ClientConfiguration == null)
                throw new ArgumentException("FiscalClient.FiscalModuleImplementationConfiguration is null or not of correct type for the country.", nameof(client));
        }
        public CloudService CloudService => _cloudService;

        public virtual void RestoreByCloudInitializeClient() { }

        /// <summary>
        /// Collects the names of the properties of t that ProcessRequiredAttributes reports for
        /// RequiredAttribute, in the order they are reported, and returns them as a read-only
        /// wrapper.
        /// </summary>
        public virtual IReadOnlyList<string> GetDocumentMandatoryFields(Type t)
        {
            var mandatoryFields = new List<string>();
            PropertyValidation.ProcessRequiredAttributes<RequiredAttribute>(t, property => { mandatoryFields.Add(property.Name); });
            return mandatoryFields.AsReadOnly();
        }

        /// <summary>
        /// Returns the VatIdentification of the first definition whose VatPercents contains
        /// vatPercent and whose ValidFrom..ValidTo range includes requestDate, with both ends
        /// inclusive; otherwise null. When definitions overlap, their order in
        /// AvailableVatDefinitions decides which one wins.
        /// </summary>
        public virtual int? GetVatIdentification(decimal vatPercent, DateTime requestDate)
        {
            return AvailableVatDefinitions.FirstOrDefault(f => f.VatPercents.Contains(vatPercent) && f.ValidFrom <= requestDate && f.ValidTo >= requestDate)?.VatIdentification;
        }

        /// <summary>
        /// Runs the client's general validation, then the country-specific check only when
        /// TRequiredAttribute is a derived type and not RequiredAttribute itself. Every error is
        /// reported at DocumentLevel.Header.
        /// </summary>
        public virtual List<DocumentValidationError> ValidateFiscalClient(Document document)
        {
            if (document is null)
                throw new ArgumentNullException(nameof(document));
            if (document.FiscalClient is null)
                throw new ArgumentException("FiscalClient of document not set.");
            List<ValidationError> validationErrors = new List<ValidationError>();
            validationErrors.AddRange(document.FiscalClient.Validate(false));
            if (typeof(TRequiredAttribute) != typeof(RequiredAttribute))
                validationErrors.AddRange(document.FiscalClient.ValidateCountrySpecificProperty<TRequiredAttribute>());
            return validationErrors.Select(s => new DocumentValidationError(s.ErrorLevel, DocumentLevel.Header, s.ErrorText, s.ErrorSource)).ToList();
        }

        /// <summary>
        /// Forwards the credentials under the client id when a cloud service exists, and always
        /// keeps them locally so that later AddNewFile calls use them.
        /// </summary>
        public void SetCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            if (_cloudService != null)
                _cloudService.SetCloudCredentials(Client.UniqueClientId, cloudApiKey, cloudApiSecret);
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
        }
        /// <summary>
        /// Serializes the call to JSON in a file named by GetFilename() under
        /// BasePath/clientId/tempcloud, then registers that file with the cloud service.
        /// WriteAllText overwrites an existing file with the same name.
        /// </summary>
        public void CallBufferedCloudFunction(CloudFunctionCall functionCall)
        {
            if (functionCall == null)
                throw new ArgumentNullException(nameof(functionCall));
            if (CloudService == null) return;
            string targetFilepath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", functionCall.GetFilename());
            string targetFileDirectoryPath = Path.GetDirectoryName(targetFilepath);
            // CreateDirectory also creates missing parent folders; without this step WriteAllText
            // would throw DirectoryNotFoundException on first use.
            if (!string.IsNullOrEmpty(targetFileDirectoryPath) && !Directory.Exists(targetFileDirectoryPath))
            {
                Directory.CreateDirectory(targetFileDirectoryPath);
            }
            File.WriteAllText(targetFilepath, JsonConvert.SerializeObject(functionCall));

            CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret, "NOT USED", targetFilepath);
        }
        /// <summary>
        /// Writes the metadata as JSON and copies the stream, from its current position, into a
        /// second file. The stream is not disposed here. Only the metadata path is passed to
        /// AddNewFile.
        /// </summary>
        public void UploadDigitalReceipt(ReceiptMetaData receiptData, Stream file)
        {
            if (receiptData == null)
                throw new ArgumentNullException(nameof(receiptData));
            if (file is null)
                throw new ArgumentNullException(nameof(file));
            if (CloudService == null) return;
            // Both target names share this millisecond timestamp and differ only in the file-type
            // constant, which pairs the data file with its PDF.
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string targetXMLFilepath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", string.Format(FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, CloudConstants.FS_UPLOADTYPE_DIGITALRECEIPT, timestamp, CloudConstants.FS_DIGITALRECEIPT_FILETYPE_DATA));
            string targetPDFFilepath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", string.Format(FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, CloudConstants.FS_UPLOADTYPE_DIGITALRECEIPT, timestamp, CloudConstants.FS_DIGITALRECEIPT_FILETYPE_PDF));
            string targetFileDirectoryPath = Path.GetDirectoryName(targetXMLFilepath);
            if (!string.IsNullOrEmpty(targetFileDirectoryPath) && !Directory.Exists(targetFileDirectoryPath))
            {
                Directory.CreateDirectory(targetFileDirectoryPath);
            }
            File.WriteAllText(targetXMLFilepath, JsonConvert.SerializeObject(receiptData));
            using (FileStream fileStream = File.OpenWrite(targetPDFFilepath))
            {
                file.CopyTo(fileStream);
            }

            CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret, "DigitalReceiptStore", targetXMLFilepath);
        }

        /// <summary>
        /// Counts every file in the folder except ".tkn" files; for example a.json, b.json and
        /// c.tkn give 2. Returns 0 when there is no cloud service or no folder.
        /// </summary>
        protected int CloudMessagesQueued
        {
            get
            {
                if (_cloudService == null) return 0;
                string tokenFilePath = Path.Combine(GetClientStoragePath(), "tempcloud");
                if (!Directory.Exists(tokenFilePath)) return 0;
                return Directory.GetFiles(tokenFilePath).Where(f => Path.GetExtension(f) != ".tkn").Count();
            }
        }

        /// <summary>
        /// Gives the age, in minutes, of the oldest non-".tkn" file by CreationTime. Math.Round
        /// uses banker's rounding by default, so 90.6 minutes gives 91 and 90.5 gives 90. Returns 0
        /// when there is no service, no folder or no such file.
        /// </summary>
        protected int CloudMessagesStoragePeriod
        {
            get
            {
                if (_cloudService == null) return 0;
                string tokenFilePath = Path.Combine(GetClientStoragePath(), "tempcloud");
                if (!Directory.Exists(tokenFilePath)) return 0;
                DirectoryInfo directory = new DirectoryInfo(tokenFilePath);
                FileInfo oldestFile = directory.GetFiles().Where(f => Path.GetExtension(f.FullName) != ".tkn").OrderBy(o => o.CreationTime).FirstOrDefault();
                if (oldestFile != null)
                    return Convert.ToInt32(Math.Round(DateTime.Now.Subtract(oldestFile.CreationTime).TotalMinutes, 0));
                return 0;
            }
        }

        /// <summary>
        /// Fills only the fields that are the same for every country; Alert and Online start as
        /// false.
        /// </summary>
        protected FiscalClientStatus GetCountryUnspecificFiscalClientStatus()
        {
            FiscalClientStatus fiscalClientStatus = new FiscalClientStatus();
            fiscalClientStatus.StoreNumber = Client.StoreNumber;
            fiscalClientStatus.TerminalNumber = Client.TerminalNumber;
            // VatNumber is taken from the first VatNumber identification and stays unset when the
            // client has none.
            if (Client.CompanyIdentification.ToList().Exists(g=>g.Type== CompanyIdentification.IdentificationType.VatNumber))
                fiscalClientStatus.VatNumber = Client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.VatNumber).Identification;
            fiscalClientStatus.FiscalCountry = Client.FiscalCountry;
            // GetType() returns the runtime type, so this is the version of the assembly that
            // declares the concrete subclass.
            fiscalClientStatus.FiscalSoftwareVersion = GetType().Assembly.GetName().Version.ToString();
            fiscalClientStatus.CloudMessagesQueued = CloudMessagesQueued;
            fiscalClientStatus.CloudMessagesStoragePeriod = CloudMessagesStoragePeriod;
            fiscalClientStatus.Alert = false;
            fiscalClientStatus.Online = false;
            return fiscalClientStatus;
        }

        /// <summary>
        /// Hands the configuration to the callback supplied at construction.
        /// </summary>
        protected virtual void StoreConfiguration(TClientConfiguration configuration)
        {
            _storeConfiguration.Invoke(configuration);
        }

    }
}
