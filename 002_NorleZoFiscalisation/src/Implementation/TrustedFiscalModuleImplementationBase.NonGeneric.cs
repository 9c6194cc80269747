using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Exceptions;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Reporting;
using NorleZo.Fiscalisation.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleZo.Common.Validation;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;

using NorleZo.Cloud.AzureBlob.Model.Files;
using NorleZo.Cloud.AzureBlob.Model.Receipts;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Base Class Implementation for trusted module clients
    /// </summary>
    public abstract class TrustedFiscalModuleImplementationBase : TrustedFiscalModuleBase, IFiscalModulImplementation, IDocumentInterface
    {
        /// <summary>
        /// Stays null when no cloud service is passed in; the cloud helpers below then do nothing.
        /// </summary>
        private readonly CloudService _cloudService = null;
        /// <summary>
        /// Kept apart from the cloud service so that queued uploads are added with the credentials
        /// most recently set.
        /// </summary>
        protected string CloudApiKey = null;
        protected string CloudApiSecret = null;


        /// <summary>
        /// Returns all available VAT definitions for the client
        /// </summary>
        public abstract IReadOnlyList<Vat> AvailableVatDefinitions { get; }

        /// <summary>
        /// Returns all available document types for the client
        /// </summary>
        public abstract IReadOnlyList<DocumentType> SupportedDocumentTypes { get; }

        /// <summary>
        /// Returns the supported document types that can be sent to the subsystem and underlying cash module
        /// </summary>
        public abstract IReadOnlyList<DocumentType> ProcessingDocumentTypes { get; }

        /// <summary>
        /// Returns the client status
        /// </summary>
        public abstract FiscalClientStatus FiscalClientStatus { get; }

        /// <summary>
        /// The cloud service is optional, and passing null turns off every cloud upload from this
        /// base.
        /// </summary>
        public TrustedFiscalModuleImplementationBase(string storageBasePath, ILogger logger, FiscalClient client, string logSource, CloudService cloudService = null) : base(storageBasePath, client, logger, logSource)
        {
            _cloudService = cloudService;
        }

        public CloudService CloudService { get => _cloudService; }

        /// <summary>
        /// Initializes the client, e.g.:
        /// Upload the document to a cloud(if device online mode is my choice)
        /// Create and sent start blocking event to fiskhelper
        /// Create offline(last-resort) backup event with a unique id
        /// </summary>
        /// <param name="startDocument">The client initialization document</param>
        /// <returns></returns>
        public abstract FiscalResponse InitializeClient(Model.Document.Document startDocument);

        /// <summary>
        /// Restores the cloud by initializing the client
        /// </summary>
        public virtual void RestoreByCloudInitializeClient()
        {

        }

        /// <summary>
        /// Decommissions the client, e.g.:
        /// Upload the document to a cloud(if device online mode is my choice)
        /// Create and sent end blocking event to fiskhelper
        /// Create offline(last-resort) backup event with a unique id
        /// </summary>
        /// <param name="endDocument">The client decommissioning document</param>
        /// <returns></returns>
        public abstract FiscalResponse DecommissionClient(Model.Document.Document endDocument);

        /// <summary>
        /// Returns the mandatory fields for the document
        /// </summary>
        /// <param name="t">The type of the document</param>
        /// <returns>All mandatory field names, or all properties if the type is invalid</returns>
        public virtual IReadOnlyList<string> GetDocumentMandatoryFields(Type t)
        {

            // Every property that carries RequiredAttribute is added by name, so a type without
            // any such property gives an empty list.
            var mandatoryFields = new List<String>();
            PropertyValidation.ProcessRequiredAttributes<RequiredAttribute>(t,
            (propertyInfo) =>
            {
                mandatoryFields.Add(propertyInfo.Name);
            });
            return mandatoryFields.AsReadOnly();
        }

        /// <summary>
        /// Returns the proper vat identification
        /// </summary>
        /// <param name="vatPercent">The vat in percent</param>
        /// <param name="requestDate">The request date(document date)</param>
        /// <returns>The proper vat identification</returns>
        public virtual Int32? GetVatIdentification(Decimal vatPercent, DateTime requestDate)
        {

            // The first definition in list order that contains the percent and whose validity
            // range covers the date wins, with both bounds inclusive. If none match, the result is
            // null.
            return AvailableVatDefinitions.FirstOrDefault(f =>
                (f.VatPercents.Contains(vatPercent)
                && f.ValidFrom <= requestDate
                && f.ValidTo >= requestDate))?.VatIdentification;
        }

        /// <summary>
        /// Cancels the document
        /// </summary>
        /// <param name="document">The document</param>
        /// <returns>The fiscal response</returns>
        public abstract FiscalResponse CancelDocument(Model.Document.Document document);

        /// <summary>
        /// Creates a new specified document
        /// </summary>
        /// <param name="documentType">The document type to be created</param>
        /// <returns>The fiscal response</returns>
        public abstract FiscalResponse CreateDocument(DocumentType documentType);

        /// <summary>
        /// Returns tax free vat configuration
        /// </summary>
        /// <returns></returns>
        public abstract Vat GetTaxFreeVat();

        /// <summary>
        /// Stores the document on the client, e.g.:
        /// Upload the document to a cloud(if device online mode is my choice)
        /// Create and sent store event to fiskhelper
        /// Create offline(last-resort) backup event with a unique id
        /// </summary>
        /// <param name="document">The document to be stored</param>
        /// <returns>The fiscal response</returns>
        public abstract FiscalResponse StoreDocument(Model.Document.Document document);


        /// <summary>
        /// Validates the document against business rules
        /// </summary>
        /// <param name="document">The document to be validated</param>
        /// <returns>List of validation errors</returns>
        public abstract List<DocumentValidationError> ValidateDocument(Model.Document.Document document);

        public abstract List<DocumentValidationError> ValidateFiscalClient(Model.Document.Document document);

        /// <summary>
        /// Joins the parts with no padding, so store "12", separator '-' and terminal "3" give
        /// "12-3".
        /// </summary>
        public static string GetUniqueCashRegisterId(string storeNumber, string terminalNumber, char countrySeparator)
        {
            return string.Format("{0}{1}{2}", storeNumber, countrySeparator, terminalNumber);
        }

        public abstract string GetUniqueCashRegisterId();

        /// <summary>
        /// The cloud service gets the credentials only if it exists, but the fields are set either
        /// way for later AddNewFile calls.
        /// </summary>
        public void SetCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            if (_cloudService != null)
                _cloudService.SetCloudCredentials(Client.UniqueClientId, cloudApiKey, cloudApiSecret);

            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
        }


        /// <summary>
        /// Writes the call to a JSON file and queues that file for upload, so the call is buffered
        /// on disk instead of sent at once.
        /// </summary>
        public void CallBufferedCloudFunction(CloudFunctionCall functionCall)
        {
            if (functionCall == null)
                throw new ArgumentNullException(nameof(functionCall));

            // Returns quietly without a cloud service, so the call is dropped rather than failing.
            if (CloudService == null)
            {
                return;
            }

            // Files are kept under a "tempcloud" folder per client id below the cloud service base
            // path.
            String filePath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", functionCall.GetFilename());

            var fileDirectory = Path.GetDirectoryName(filePath);
            // Makes the folder the first time; CreateDirectory would also succeed if the folder
            // already existed.
            if (!string.IsNullOrEmpty(fileDirectory) && !Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }

            // WriteAllText overwrites, so two calls with the same filename leave only the later
            // one.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(functionCall));

            CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret, "NOT USED", filePath);
        }

        /// <summary>
        /// Both arguments are checked before the cloud check, so null still throws when no cloud
        /// service is present.
        /// </summary>
        public void UploadDigitalReceipt(ReceiptMetaData receiptData, Stream file)
        {
            if (receiptData == null)
                throw new ArgumentNullException(nameof(receiptData));
            if (file == null)
                throw new ArgumentNullException(nameof(file));


            if (CloudService == null)
            {
                return;
            }

            // Both files share one timestamp so the data file and its PDF belong together; the
            // precision is milliseconds.
            String timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // The name is built from the upload type, the timestamp and the file-type suffix, and
            // only the suffix differs between the two paths.
            String jsonDataFilePath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", string.Format(Constants.CloudStoreConstants.FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, CloudConstants.FS_UPLOADTYPE_DIGITALRECEIPT, timestamp, CloudConstants.FS_DIGITALRECEIPT_FILETYPE_DATA));
            String pdfFilePath = Path.Combine(CloudService.BasePath, Client.UniqueClientId.ToString(), "tempcloud", string.Format(Constants.CloudStoreConstants.FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT, CloudConstants.FS_UPLOADTYPE_DIGITALRECEIPT, timestamp, CloudConstants.FS_DIGITALRECEIPT_FILETYPE_PDF));

            var fileDirectory = Path.GetDirectoryName(jsonDataFilePath);
            if (!string.IsNullOrEmpty(fileDirectory) && !Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }

            // The data file is written before the PDF, yet only the data file is queued below.
            File.WriteAllText(jsonDataFilePath, JsonConvert.SerializeObject(receiptData));

            // OpenWrite does not truncate, so an older, longer file at the same path would keep
            // its trailing bytes. The copy starts at the stream's current position.
            using (Stream destination = File.OpenWrite(pdfFilePath))
                file.CopyTo(destination);

            CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret, "DigitalReceiptStore", jsonDataFilePath);
        }

        /// <summary>
        /// Reports zero when there is no cloud service.
        /// </summary>
        protected int CloudMessagesQueued { get {
                if (_cloudService == null) return 0;
                else return _cloudService.QueuedFiles;
            } }


        /// <summary>
        /// Returns a country unspecific fiscal client status
        /// </summary>
        /// <returns></returns>
        protected FiscalClientStatus GetCountryUnspecificFiscalClientStatus()
        {
            FiscalClientStatus status = new FiscalClientStatus();
            status.StoreNumber = Client.StoreNumber;
            status.TerminalNumber = Client.TerminalNumber;
            // The first VAT-number identification is used when there are several. When there is
            // none, VatNumber keeps its default value.
            if (Client.CompanyIdentification.ToList().Exists(g => g.Type == CompanyIdentification.IdentificationType.VatNumber))
                status.VatNumber = Client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.VatNumber).Identification;
            status.FiscalCountry = Client.FiscalCountry;
            // The version comes from the assembly of the concrete derived type, not from this base
            // assembly.
            status.FiscalSoftwareVersion = this.GetType().Assembly.GetName().Version.ToString();
            status.CloudMessagesQueued = CloudMessagesQueued;
            // Alert and Online are always false here; a country module has to set them itself.
            status.Alert = false;
            status.Online = false;
            return status;
        }


    }


}
