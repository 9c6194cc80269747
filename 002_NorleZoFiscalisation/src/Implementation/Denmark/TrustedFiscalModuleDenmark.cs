using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Saft;
using NorleZo.Fiscalisation.Implementation.Norway.Signing;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Danish fiscal module: each fiscal document is signed (SHA1withRSA, the client's certificate)
    /// over the previous document's signature, its date, time, number and totals; the SAF-T Cash
    /// Register export carries these signatures and the certificate.
    /// </summary>
    public sealed class TrustedFiscalModuleDenmark : TrustedFiscalModuleImplementationBase<ClientConfigurationDenmark, DenmarkFiscalisationRequiredAttribute, DenmarkFiscalProperties>
    {
        public const char UniqueCashRegisterCountrySeparator = '/';

        public const string SignerAlgorithm = "SHA1withRSA";

        public const string KeyVersion = "1";

        // The number and the previous signature are read and the new ones stored under one lock per module.
        private readonly object _signatureLock = new object();

        public TrustedFiscalModuleDenmark(FiscalClient client,
                                        ILogger logger,
                                        Action<IFiscalImplementationConfiguration> storeConfiguration,
                                        FiscalDataStorageProvider storageProvider,
                                        CloudService cloudService = null,
                                        string cloudApiKey = "",
                                        string cloudApiSecret = "",
                                        IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleDenmark), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // initialized once the start document (certificate download) went through
                var status = GetCountryUnspecificFiscalClientStatus();
                status.State = Client.FiscalClientState;
                return status;
            }
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // The signing certificate of the client comes from the cloud.
            DownloadExternalCertificate(null, true, "");
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            if (document is null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Document types that are not fiscal are not signed and take no number.
            if (!CountryProperties.FiscalDocumentTypes.Contains(document.DocumentType))
            {
                return GetEmptyFiscalResponse();
            }

            lock (_signatureLock)
            {
                FiscalResponse lastDocument = FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(false, true);
                int fiscalDocumentNumber = (int.TryParse(lastDocument?.FiscalDocumentNumber, out int lastNumber) ? lastNumber : 0) + 1;

                // Date and time are the Danish wall-clock time of the book date, as the export shows them.
                DateTime businessTime = TimeZoneInfo.ConvertTime(document.BookDate, GetTimeZoneInfoForModule()).DateTime;
                string rawData = GetSignatureRawData(lastDocument?.Signature, businessTime, fiscalDocumentNumber, document.GetTotalGrossAmount(), document.GetTotalNetAmount());
                string signature = SignData(Encoding.UTF8.GetBytes(rawData), true, null, true, SignerAlgorithm);

                return FiscalResponseDenmark.GetFiscalResponseDenmark(fiscalDocumentNumber, document.TaxPositions, 0L, signature,
                    GetUniqueCashRegisterId(), string.Empty, null, KeyVersion, rawData);
            }
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// The signed text: previous signature ("0" for the first document); local date; local time;
        /// number; total gross; total net, e.g. "0;2024-01-05;09:07:03;12;125.00;100.00" (the same
        /// layout as Norway's, so <see cref="NorwaySignatureRawData.Build"/> writes it).
        /// </summary>
        public static string GetSignatureRawData(string previousSignature, DateTime localTime, long fiscalDocumentNumber, decimal totalGross, decimal totalNet)
        {
            return NorwaySignatureRawData.Build(previousSignature, localTime.Date, localTime.TimeOfDay, fiscalDocumentNumber, totalGross, totalNet);
        }

        /// <summary>
        /// The Danish zone: its IANA id on .NET, its Windows id elsewhere.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfoForPlatform(PlatformType? platformType, bool inCloud)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(platformType == PlatformType.DotNET || inCloud
                ? "Europe/Copenhagen"
                : "Romance Standard Time");
        }

        /// <summary>
        /// Writes the SAF-T Cash Register export of the period: one XML file, or a zip with one file
        /// per closing when exportFilePerClosing is set. The stream is left open.
        /// </summary>
        public void ExportSaft(Stream outputStream, string userId, DateTime fromDate, DateTime tillDate, bool exportFilePerClosing = false, bool exportRawData = false)
        {
            if (outputStream == null)
            {
                throw new ArgumentNullException(nameof(outputStream));
            }
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            DenmarkSaftGeneratorClientFactory.Instance.CreateStreamGenerator(new SaftStreamClientFactoryParameter
            {
                CertificatePem = GetExternalCertificate().ExportCertificatePem(),
                DocumentStorageProvider = FiscalStorageProvider.DocumentStorageProvider,
                AuditLogStorageProvider = TrustedFiscalModule.GetAuditLogStorageProvider(),
                Encoding = Encoding.UTF8,
                ExportRawData = exportRawData,
                FiscalClient = Client,
                FromDate = fromDate,
                ToDate = tillDate,
                IdentificationString = Client.CompanyIdentification?.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber)?.Identification,
                SaftWorkflowManagerType = exportFilePerClosing ? SaftWorkflowManagerTypesEnum.ByClosingIdentifier_ExportPerClose : SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose,
                TimeZoneInfo = GetTimeZoneInfoForModule(),
                UserId = userId,
                WriterType = exportFilePerClosing ? SaftWriterTypesEnum.XmlZip : SaftWriterTypesEnum.Xml
            }).WriteSaftReport(outputStream);
            outputStream.Flush();
        }

        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, UniqueCashRegisterCountrySeparator);
        }

        protected override bool CloudArchiveEnabled(ClientConfigurationDenmark clientConfiguration)
        {
            return clientConfiguration?.CloudArchive ?? false;
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return DenmarkValidation.ValidateDocument(document);
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return FiscalResponseDenmark.GetFiscalResponseDenmark(0, null, 0L, string.Empty, GetUniqueCashRegisterId(), string.Empty, null, string.Empty, string.Empty);
        }

        protected override TimeZoneInfo GetTimeZoneInfoForModule()
        {
            return GetTimeZoneInfoForPlatform(FiscalClient.PlatformType, false);
        }
    }
}
