/*
 * Declares what one country's module offers to the trusted fiscal module: the client lifecycle
 * from a start document through initialisation, migration, cloud restore and decommissioning;
 * storing, cancelling and reprinting documents; audit log entries; peripherals such as display,
 * drawer, paper state and printer graphics; electronic payment, cloud and IoT access, end-of-day
 * files, and certificate-based signing and verification. Because it extends IDisposable, whoever
 * holds an implementation is responsible for disposing it, and through IDocumentInterface it also
 * carries that interface's members. TrustedFiscalModule is settable, so the module that drives the
 * implementation can be assigned to it.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Model.Helper;
using ReceiptMetaData = NorleZo.Fiscalisation.Model.Receipts.ReceiptMetaData;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// A country's fiscalisation module as the <see cref="TrustedFiscalModule"/> drives it;
    /// <see cref="TrustedFiscalModuleImplementationBase{TClientConfiguration,TRequiredAttribute,TCountryProperties}"/>
    /// implements it.
    /// </summary>
    public interface IFiscalModulImplementation : IDocumentInterface, IDisposable
    {
        FiscalClient FiscalClient { get; }

        FiscalClientStatus FiscalClientStatus { get; }

        IFiscalCountryProperties CountryProperties { get; }

        CloudService CloudService { get; }

        IotService IotService { get; }

        bool CloudArchive { get; }

        bool PerformanceTraceToFile { get; set; }

        TrustedFiscalModule TrustedFiscalModule { get; set; }

        /// <summary>
        /// bookDate and user may both be left null; the returned Document is of the type
        /// InitializeClient takes.
        /// </summary>
        Document GetStartDocument(DateTimeOffset? bookDate = null, User user = null);

        FiscalResponse InitializeClient(Document startDocument);

        void RestoreByCloudInitializeClient();

        void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null);

        void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null);

        FiscalResponse DecommissionClient(Document endDocument);

        FiscalResponse CreateDocument(DocumentType documentType);

        FiscalResponse StoreDocument(Document document);

        FiscalResponse CancelDocument(Document document);

        FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null);

        void CancelErrorDocument(Guid documentGuid);

        List<Guid> GetErrorDocuments(bool onlyAsync);

        List<DocumentValidationError> ValidateFiscalClient(Document document);

        List<ValidationError> ValidateAuditLog(AuditLogEntry auditLogEntry);

        /// <summary>
        /// Besides the response, the caller receives a flag through the out parameter, which every
        /// implementation must assign before returning, as C# requires of out parameters.
        /// </summary>
        FiscalResponse AddAuditLog(AuditLogEntry auditLogEntry, out bool ensureRecordDateTimeAscending);

        string GetUniqueCashRegisterId();

        IReadOnlyList<string> GetDocumentMandatoryFields(Type t);

        int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2);

        /// <summary>
        /// A nullable bool gives three possible outcomes, and lastClosingDateInterval is always
        /// assigned through the out parameter; checkTime may be omitted.
        /// </summary>
        bool? GetClosingNecessary(out DateTimeOffset? lastClosingDateInterval, DateTimeOffset? checkTime = null);

        void DisplayText(string line1, string line2, User user);

        void OpenDrawer(User user);

        PaperState PrinterPaperState();

        void UploadPrinterGraphics(string directoryPath, int index);

        ElectronicPaymentResponse Pay(ElectronicPayment paymentData);

        void SetCloudCredentials(string cloudApiKey, string cloudApiSecret);

        void CloudConnectFiscalModuleImplementation();

        void CallBufferedCloudFunction(CloudFunctionCall functionCall);

        void ConfigurationChanged(bool manual);

        void ReportAfterConfigurationPush();

        ClientStatusData GetClientStatus();

        void WritePerformanceTrace(string performanceCounterId);

        List<FileDto> GetAllEndOfDayFileList();

        void UploadEodFilesToCloud(IEnumerable<FileDto> files);

        void StoreExternalCertificate(Stream pfxStream, string pfxPassword, bool overwrite = false, string certificateName = null);

        /// <summary>
        /// The external flag and certificateName appear in StoreExternalCertificate, SignData and
        /// VerifySignature alike, and signerAlgorithm is optional in both signing calls.
        /// </summary>
        string SignData(byte[] data, bool external = false, string certificateName = null, bool useBase64Encoding = false, string signerAlgorithm = null);

        bool VerifySignature(byte[] data, string signature, bool external = false, string certificateName = null, string signerAlgorithm = null);

        /// <summary>
        /// Two ReceiptMetaData types meet here: the unqualified name is the using alias for the
        /// Model.Receipts type, while the cloud blob type is written out in full;
        /// MapReceiptMetaDataToCloudReceiptMetaData converts the former into the latter, which this
        /// method takes together with the file stream.
        /// </summary>
        void UploadDigitalReceipt(NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData receiptData, Stream file);

        ReceiptMetaData MapDocumentToReceiptMetaData(Document document, Guid documentGuid);

        NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData MapReceiptMetaDataToCloudReceiptMetaData(ReceiptMetaData receiptMetaData);
    }
}
