/*
 * Plugs Portugal into the trusted fiscal module framework in a reduced mode. Construction is
 * refused unless the client is a test client, status is reported as Ready, and storing a document
 * produces a response only when the configuration enables SAF-T-only support. Creating, cancelling
 * and initializing do no fiscal work and return empty or null responses. The two ExportSaft
 * overloads fill a factory parameter from the client and the document storage provider and hand it
 * to the shared Portugal SAF-T factory, returning either report objects or zipped XML written to
 * the caller's stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Portugal.Saft;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using AuditFile = NorleZo.Fiscalisation.Implementation.Portugal.Saft.AuditFile;

namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    public sealed class TrustedFiscalModulePortugal :
       TrustedFiscalModuleImplementationBase
            <ClientConfigurationPortugal,
                PortugalFiscalisationRequiredAttribute,
                PortugalFiscalProperties>
    {

        #region constructors

        /// <summary>
        /// Portugal Implementation of <see cref="TrustedFiscalModuleImplementationBase"/>
        /// </summary>
        /// <param name="client"></param>
        /// <param name="logger"></param>
        /// <param name="storeConfiguration"></param>
        /// <param name="cloudService"></param>
        /// <param name="storageProvider"></param>
        /// <returns></returns>
        public TrustedFiscalModulePortugal(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            : base(client , logger, "TrustedFiscalModulePortugal", storeConfiguration, storageProvider,cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // Checked after the base constructor has run; a non-test client throws
            // NotImplementedException, so no such instance is returned.
            if (!client.TestClient)
            {
                throw new NotImplementedException("Portugal only supported as test client - BETA version.");
            }
        }

        #endregion

        #region overrides of FiscalImplementationBase

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // The country-neutral status is kept except for State, which is overwritten with
                // Ready whatever the base computed.
                var statusResultObject = GetCountryUnspecificFiscalClientStatus();

                // BETA for reports only
                statusResultObject.State = FiscalClientState.Ready;

                return statusResultObject;
            }
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // Returns null rather than a response object, so callers have to cope with a missing
            // result.
            return null;
        }

        /// <summary>
        /// Builds daily or monthly reports as objects: isDaily selects ByDate_Daily, otherwise
        /// ByDate_Monthly, which the date helper widens to whole days or months. Throws
        /// ArgumentNullException for a null or empty userId.
        /// </summary>
        public List<AuditFile> ExportSaft(string userId, DateTime fromDate, DateTime tillDate, bool isDaily, bool exportRawData = false)
        {
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));
            
            // not used can be foreseen for later purposes
            var certificatePem = string.Empty;
            
            var rawFactory = PortugalSaftGeneratorClientFactory.Instance;

            // The identification string is the first Saftpt company identification or null when
            // there is none; the time zone is the non-cloud one and decimal places come from a
            // fresh PortugalFiscalProperties instance.
            var collectionGenerator = rawFactory.CreateCollectionGenerator(new Implementation.Saft.Models.SaftCollectionClientFactoryParameter()
            {
                CertificatePem = certificatePem,
                DocumentStorageProvider =  this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider,
                Encoding =  Encoding.UTF8,
                ExportRawData =  exportRawData,
                FiscalClient = Client,
                FromDate = fromDate,
                IdentificationString = this.Client.CompanyIdentification.Where(f => f.Type == CompanyIdentification.IdentificationType.Saftpt).FirstOrDefault()?.Identification,
                SaftWorkflowManagerType = (isDaily ? Implementation.Saft.Models.SaftWorkflowManagerTypesEnum.ByDate_Daily : Implementation.Saft.Models.SaftWorkflowManagerTypesEnum.ByDate_Monthly),
                TimeZoneInfo = GetTimeZoneInfoForPlatform(false),
                ToDate = tillDate,
                UserId = userId,
                AmountDecimalPlaces = new PortugalFiscalProperties().AmountDecimalPlaces
            });

            var saftReports = collectionGenerator.WriteSaftReport();

            // Each generated result contributes its AuditFile, in the generator's output order.
            return saftReports.Select(r => r.SaftReport).ToList();
        }

        /// <summary>
        /// Takes the same inputs as the list overload but selects the XmlZip writer, so the
        /// factory's Windows-1252 encoding applies. The stream is flushed after writing but not
        /// closed, leaving it with the caller.
        /// </summary>
        public void ExportSaft(Stream outputStream, string userId, DateTime fromDate, DateTime tillDate, bool isDaily, bool exportRawData = false)
        {
            if(outputStream == null)
                throw new ArgumentNullException(nameof(outputStream));

            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));
            
            // not used can be foreseen for later purposes
            var certificatePem = string.Empty;
            
            var rawFactory = PortugalSaftGeneratorClientFactory.Instance;

            var streamGenerator = rawFactory.CreateStreamGenerator(new Implementation.Saft.Models.SaftStreamClientFactoryParameter()
            {
                CertificatePem = certificatePem,
                DocumentStorageProvider =  this.TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider,
                ExportRawData =  exportRawData,
                FiscalClient = Client,
                FromDate = fromDate,
                IdentificationString = this.Client.CompanyIdentification.Where(f => f.Type == CompanyIdentification.IdentificationType.Saftpt).FirstOrDefault()?.Identification,
                SaftWorkflowManagerType = (isDaily ? Implementation.Saft.Models.SaftWorkflowManagerTypesEnum.ByDate_Daily : Implementation.Saft.Models.SaftWorkflowManagerTypesEnum.ByDate_Monthly),
                TimeZoneInfo = GetTimeZoneInfoForPlatform(false),
                ToDate = tillDate,
                UserId = userId,
                WriterType = Implementation.Saft.Models.SaftWriterTypesEnum.XmlZip,
                AmountDecimalPlaces = new PortugalFiscalProperties().AmountDecimalPlaces
            });

            streamGenerator.WriteSaftReport(outputStream);
            outputStream.Flush();
        }

        /// <summary>
        /// Uses Windows time zone identifiers; FindSystemTimeZoneById throws
        /// TimeZoneNotFoundException when the host does not know the id. Both exports pass false
        /// and so get GMT Standard Time.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfoForPlatform(bool inCloud)
        {
            if (inCloud)
            {
                return TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
            }

            return TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            // Only SAF-T-only mode yields a response, built from the document id as invoice number
            // and the document's additional fields; otherwise the call throws
            // NotImplementedException.
            if (ClientConfiguration.SupportOnlySafTExport)
            {
                return _getFiscalResponse(document.DocumentId, document.AdditionalFields);
            }
            else
            {
                throw new NotImplementedException("Full support for Portugal is not implemented in this version - BETA version. Only SAF-T export is supported.");
            }
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        private FiscalResponse _getFiscalResponse(string invoiceNo, Dictionary<string, string> documentAdditionalFields)
        {
            // The numeric arguments are zero and the string arguments empty, apart from a comma,
            // the cash register id and the invoice number.
            return FiscalResponsePortugal.GetFiscalResponsePortugal(0, null, 0 , ",", GetUniqueCashRegisterId(), string.Empty, string.Empty, string.Empty, invoiceNo, documentAdditionalFields);
        }

        /// <summary>
        /// Migration and decommissioning are not supported here; each of these overrides throws
        /// NotImplementedException.
        /// </summary>
        public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            throw new NotImplementedException();
        }

        #endregion overrides of FiscalImplementationBase
        
        public override string GetUniqueCashRegisterId()
        {
            // Joins the store and terminal numbers with '-' through the shared helper.
            return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, '-');
        }

        protected override bool CloudArchiveEnabled(ClientConfigurationPortugal clientConfiguration)
        {
            // Cloud archiving stays off for Portugal whatever the configuration holds.
            return false;
        }
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            // The reprint arguments are ignored; validation depends only on the document and this
            // client's configuration.
            return PortugalValidation.ValidateDocument(document, this.ClientConfiguration);
        }

        /// <summary>
        /// Get FiscalResponse for calling APIs without actual executing any fiscal functionality.
        /// </summary>
        /// <returns></returns>
        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Same shape as _getFiscalResponse but with an empty invoice number and a new empty
            // field dictionary, so CreateDocument and CancelDocument carry no document data.
            return FiscalResponsePortugal.GetFiscalResponsePortugal(0, null, 0, ",", GetUniqueCashRegisterId(), string.Empty, string.Empty, string.Empty, string.Empty, new Dictionary<string, string>() );
        }
    }
}
