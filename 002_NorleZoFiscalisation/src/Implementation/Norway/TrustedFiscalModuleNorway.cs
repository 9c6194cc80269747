/*
 * Implements the Norwegian fiscal module on the shared base: fiscal documents are signed in a
 * per-register chain, receipts and invoices feed lifetime grand totals, and audit files are
 * exported only after validation. StoreDocument first writes the stored grand totals onto report
 * documents. For fiscal document types only, it then hands a signing callback to
 * NorwaySignatureChain, which supplies the next number and the previous signature and records the
 * new signature once the callback returns. Grand-total failures after signing are kept in a
 * volatile field that FiscalClientStatus turns into an alert. Both ExportSaft overloads run schema
 * and reconciliation checks before they return or write anything.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Norway.GrandTotal;
using NorleZo.Fiscalisation.Implementation.Norway.Saft;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;
using NorleZo.Fiscalisation.Implementation.Norway.Signing;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Norway
{
    public sealed class TrustedFiscalModuleNorway : TrustedFiscalModuleImplementationBase<ClientConfigurationNorway, NorwayFiscalisationRequiredAttribute, NorwayFiscalProperties>
    {
        /// <summary>
        /// Passed to the base GetUniqueCashRegisterId to join the store and terminal numbers. The
        /// resulting register id keys the grand totals, the chain state file and part of the chain
        /// lock key.
        /// </summary>
        public const char UniqueCashRegisterCountrySeparator = '/';

        /// <summary>
        /// Algorithm name handed to SignData and VerifySignature, for both document signatures and
        /// grand-total signatures.
        /// </summary>
        public const string SignerAlgorithm = "SHA1withRSA";

        /// <summary>
        /// Identifier of the security device entry that FiscalClientStatus adds once a grand-total
        /// update has failed.
        /// </summary>
        public const string GrandTotalStorageStatusIdentifier = "NO:GrandTotalStorage";
        /// <summary>
        /// Lazy, so the grand-total directory, signer and storage are set up only when a report
        /// document, receipt or invoice first needs them. The default Lazy mode builds the service
        /// once, even under concurrent first use.
        /// </summary>
        private readonly Lazy<NorwayGrandTotalService> _grandTotalService;

        // Set when updating the grand totals fails after the document has been signed; read by the status path.
        private volatile string _grandTotalFailure;

        public TrustedFiscalModuleNorway(FiscalClient client,
                                       ILogger logger,
                                       Action<IFiscalImplementationConfiguration> storeConfiguration,
                                       FiscalDataStorageProvider storageProvider,
                                       CloudService cloudService = null,
                                       string cloudApiKey = "",
                                       string cloudApiSecret = "",
                                       IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleNorway), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // Any non-test client is refused at construction, which is why the status always
            // reports ClientIsTest.
            if (!client.TestClient)
            {
                throw new NotImplementedException("Norway only supported as test client - BETA version.");
            }
            _grandTotalService = new Lazy<NorwayGrandTotalService>(CreateGrandTotalService);
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                FiscalClientStatus status = GetCountryUnspecificFiscalClientStatus();

                status.State = FiscalClientState.ClientIsTest;

                // A failed grand-total update is reported as an alert with an erroneous security device entry.
                string grandTotalFailure = _grandTotalFailure;
                // The volatile field is copied to a local once, so this check and the entry below
                // see the same value even if another thread records a failure meanwhile.
                if (grandTotalFailure != null)
                {
                    // SecurityDeviceStates is created when the base status left it null, so the
                    // error entry always has a list to go into.
                    status.Alert = true;
                    (status.SecurityDeviceStates ?? (status.SecurityDeviceStates = new List<SecurityDeviceStateElement>()))
                        .Add(new SecurityDeviceStateElement
                        {
                            SecurityDeviceIdentifier = GrandTotalStorageStatusIdentifier,
                            State = SecurityDeviceState.Error
                        });
                }
                return status;
            }
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // Downloads the external certificate during initialisation. No fiscal number is
            // assigned here, so the empty response with number 0 is returned.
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

            // Resolved once and reused for the grand totals, the chain lock key and the chain
            // state file.
            string registerId = GetUniqueCashRegisterId();

            // Report documents that state grand totals get the current sales, returns and net
            // totals as JSON in AdditionalFields. This happens before the fiscal-type check, so
            // they carry the totals whether or not they are signed.
            if (NorwayReportDocuments.StatesGrandTotals(document.DocumentType))
            {
                // A newly created dictionary is case-insensitive; an existing one is kept with its
                // own comparer.
                document.AdditionalFields ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                NorwayGrandTotalService grandTotalService = _grandTotalService.Value;
                document.AdditionalFields["GrandTotalSales"] =
                    JsonConvert.SerializeObject(grandTotalService.GetGrandTotalSales(registerId));
                document.AdditionalFields["GrandTotalReturn"] =
                    JsonConvert.SerializeObject(grandTotalService.GetGrandTotalReturns(registerId));
                document.AdditionalFields["GrandTotalSalesNet"] =
                    JsonConvert.SerializeObject(grandTotalService.GetGrandTotalNet(registerId));
            }

            // Non-fiscal types return the empty response and never reach the chain, so they
            // consume no number.
            if (!CountryProperties.FiscalDocumentTypes.Contains(document.DocumentType))
            {
                return GetEmptyFiscalResponse();
            }

            // The number and the previous signature are read, signed over and recorded inside one lock per register.
            return NorwaySignatureChain.ForRegister(document.UniqueClientId.ToString("N") + "|" + registerId)
                .Append(
                    CreateChainStateStore(registerId),
                    (fiscalDocumentNumber, previousSignature) =>
                    {
                        // The callback receives the number and previous signature from the chain.
                        // With 41 and signature S recorded it gets 42 and S; for a register with
                        // nothing recorded it gets 1 and "0". The book date is converted to
                        // wall-clock time in the module's time zone.
                        DateTime businessTime = NorwaySaftMapper.ToLocalWallClock(document.BookDate, GetTimeZoneInfoForModule());

                        string rawData = NorwaySignatureRawData.Build(
                            previousSignature,
                            businessTime.Date,
                            businessTime.TimeOfDay,
                            fiscalDocumentNumber,
                            document.GetTotalGrossAmount(),
                            document.GetTotalNetAmount());

                        // If signing throws, the exception leaves the chain lock before the state
                        // store's Write runs. The number is then not recorded, and the next
                        // document receives it again.
                        string signature = SignData(Encoding.UTF8.GetBytes(rawData), true, null, true, SignerAlgorithm);
                        _logger.LogDebug("[TrustedFiscalModuleNorway.StoreDocument] signed document '{DocumentGuid}', nr {Nr}",
                            document.DocumentGuid, fiscalDocumentNumber);

                        // Grand-total errors are caught inside AccumulateGrandTotal, so they never
                        // stop the signature from being returned to the chain and recorded.
                        AccumulateGrandTotal(document);

                        FiscalResponse response = FiscalResponseNorway.GetFiscalResponseNorway(
                            fiscalDocumentNumber,
                            document.TaxPositions,
                            0L,
                            signature,
                            registerId);
                        // The chain writes this signature together with the number as the new
                        // state; the response is what StoreDocument returns.
                        return (signature, response);
                    });
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            if (document is null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // No signature chain number is consumed, so the exported chain stays contiguous.
            _logger.LogWarning(
                "[TrustedFiscalModuleNorway.CancelDocument] document '{DocumentGuid}' was cancelled through the cancel API, which the platform does not persist or journal. " +
                "No signature chain number was consumed, so the exported chain stays contiguous. " +
                "Book the cancellation as a reversal receipt to have it appear in the audit file.",
                document.DocumentGuid);
            return GetEmptyFiscalResponse();
        }

        public List<auditfile> ExportSaft(string userId, DateTime fromDate, DateTime tillDate, bool exportRawData = false)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            // Builds every batch in memory and validates them all, so the reports are returned
            // only if no file has a problem.
            var batches = NorwaySaftGeneratorClientFactory.Instance.CreateCollectionGenerator(
                    BuildCollectionParameter(userId, fromDate, tillDate, exportRawData))
                .WriteSaftReport();
            var reports = batches.Select(r => r.SaftReport).ToList();
            ValidateExport(reports);
            return reports;
        }

        public void ExportSaft(Stream outputStream, string userId, DateTime fromDate, DateTime tillDate, bool exportRawData = false)
        {
            if (outputStream == null)
            {
                throw new ArgumentNullException(nameof(outputStream));
            }
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            // The reports are generated here just for validation. If ValidateExport throws,
            // nothing has yet been written to outputStream.
            ValidateExport(NorwaySaftGeneratorClientFactory.Instance.CreateCollectionGenerator(
                    BuildCollectionParameter(userId, fromDate, tillDate, exportRawData))
                .WriteSaftReport()
                .Select(r => r.SaftReport));

            // Only after validation passes is the export generated a second time, now through the
            // stream generator, which writes zipped XML as set in BuildStreamParameter.
            SaftStreamClientFactoryParameter parameter = BuildStreamParameter(userId, fromDate, tillDate, exportRawData);
            ISaftStreamGenerator generator = NorwaySaftGeneratorClientFactory.Instance.CreateStreamGenerator(parameter);
            generator.WriteSaftReport(outputStream);
            outputStream.Flush();
        }

        public override string GetUniqueCashRegisterId()
        {
            // Combines the client's store and terminal numbers with '/' as the separator.
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, UniqueCashRegisterCountrySeparator);
        }

        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            return GetEmptyFiscalResponse();
        }

        protected override bool CloudArchiveEnabled(ClientConfigurationNorway clientConfiguration)
        {
            // A missing configuration disables the cloud archive.
            return clientConfiguration?.CloudArchive ?? false;
        }

        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            List<DocumentValidationError> validationErrors = new List<DocumentValidationError>();
            // Reprints and null documents are not validated, so an empty list is returned for
            // them.
            if (document is null || reprintDocument)
            {
                return validationErrors;
            }

            // Purchaser identification is demanded only when NorwayValidation says the document
            // needs it and the partner does not provide it.
            if (NorwayValidation.RequiresPurchaserIdentification(document) &&
                !NorwayValidation.HasPurchaserIdentification(document.Partner))
            {
                validationErrors.Add(new DocumentValidationError(
                    ErrorLevel.Error,
                    DocumentLevel.BusinessValidation,
                    "A cash sale of NOK 40 000 or more including VAT settled in physical cash must state the purchaser's name and address, or their organisation number " +
                    "(Bokføringsforskriften § 5-3-12).",
                    nameof(TrustedFiscalModuleNorway)));
            }

            // A Z report may not be produced while any sale is still open.
            if (document.DocumentType == DocumentType.EndOfDay)
            {
                IDocumentStorageProvider storage = FiscalStorageProvider?.DocumentStorageProvider;
                // Collects documents that were created but not concluded, excluding the end-of-day
                // document itself. A missing storage or dictionary gives an empty set.
                Guid[] openDocuments = (storage?.GetCreatedDocuments()?.Keys ?? Enumerable.Empty<Guid>())
                    .Where(guid => guid != document.DocumentGuid).ToArray();
                if (openDocuments.Length > 0)
                {
                    DocumentType?[] openTypes = openDocuments.Select(guid => storage.GetCreatedDocumentType(guid)).ToArray();
                    // Example: an open Receipt, an open Invoice and one of unresolved type give
                    // two open sales and an Error. A single unresolved type alone gives a Warning
                    // whose count covers every open document, here 1. Open documents of other
                    // known types alone add nothing.
                    int openSales = openTypes.Count(type => type == DocumentType.Receipt || type == DocumentType.Invoice);
                    // Open documents whose type cannot be resolved are reported as a warning.
                    bool hasUnknownTypes = openTypes.Any(type => type == null);
                    if (openSales > 0 || hasUnknownTypes)
                    {
                        validationErrors.Add(new DocumentValidationError(
                            openSales > 0 ? ErrorLevel.Error : ErrorLevel.Warning,
                            DocumentLevel.BusinessValidation,
                            openSales > 0
                                ? $"{openSales} sale(s) are still open on this client. A Z report may not be produced " +
                                  "while any sale is unconcluded (Kassasystemforskrifta § 2-8-3 second paragraph) — conclude or cancel them before closing the day."
                                : $"{openDocuments.Length} document(s) of unknown type are still open on this client. A Z " +
                                  "report may not be produced while any sale is unconcluded (Kassasystemforskrifta § 2-8-3 second paragraph).",
                            nameof(TrustedFiscalModuleNorway)));
                    }
                }
            }

            return validationErrors;
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return _getFiscalResponse();
        }

        protected override TimeZoneInfo GetTimeZoneInfoForModule()
        {
            // Picks one of two time-zone ids by platform type. FindSystemTimeZoneById throws when
            // the host does not know the id.
            return TimeZoneInfo.FindSystemTimeZoneById(
                FiscalClient.PlatformType == PlatformType.DotNET
                    ? "Europe/Oslo"
                    : "Central European Standard Time");
        }

        // The grand totals are kept in the client storage path, signed with the module's certificate.
        private NorwayGrandTotalService CreateGrandTotalService()
        {
            // Grand-total files live under the client storage path next to the signature chain
            // directory. They are signed and verified with the same algorithm as documents.
            string directory = Path.Combine(TrustedFiscalModule.GetClientStoragePath(), "grandtotals");
            CertificateGrandTotalSigner signer = new CertificateGrandTotalSigner(
                payload => SignData(payload, true, null, true, SignerAlgorithm),
                (payload, signature) => VerifySignature(payload, signature, true, null, SignerAlgorithm));
            NorwaySignedGrandTotalStorage storage = new NorwaySignedGrandTotalStorage(
                directory, signer, new GrandTotalStorageLogger(_logger));

            return new NorwayGrandTotalService(storage);
        }

        // Runs after the document has been signed; a failure does not roll the document back but is
        // surfaced through the status path.
        private void AccumulateGrandTotal(Document document)
        {
            // Only receipts and invoices change the lifetime totals.
            if (document.DocumentType != DocumentType.Receipt && document.DocumentType != DocumentType.Invoice)
            {
                return;
            }
            try
            {
                string registerId = GetUniqueCashRegisterId();
                NorwayGrandTotalService service = _grandTotalService.Value;
                // Each document is accumulated twice: once over positions with a positive gross
                // value and once over those with a negative one. Zero-valued positions match
                // neither filter. For lines of 100, 50 and -30, the first call covers 100 and 50
                // and the second covers -30.
                service.Accumulate(registerId, document.GetTotalGrossAmount(p => ((IVatPosition)p).GrossValue > decimal.Zero),
                    document.BookDate, document.DocumentGuid, document.IsTraining);
                service.Accumulate(registerId, document.GetTotalGrossAmount(p => ((IVatPosition)p).GrossValue < decimal.Zero),
                    document.BookDate, document.DocumentGuid, document.IsTraining);
            }
            catch (GrandTotalTamperException exception)
            {
                // Tampering is caught separately from other failures so that the status message
                // names the signature check.
                _logger.LogCritical(exception,
                    "[TrustedFiscalModuleNorway.AccumulateGrandTotal] TAMPER DETECTED on the stored grand totals for register '{RegisterId}'.",
                    GetUniqueCashRegisterId());
                _grandTotalFailure = "The stored grand totals failed their signature check (possible tampering).";
            }
            catch (Exception exception)
            {
                _logger.LogError(exception,
                    "[TrustedFiscalModuleNorway.AccumulateGrandTotal] failed to accumulate grand total for document '{DocumentGuid}'.",
                    document.DocumentGuid);
                // The failure field is set only in these two handlers; a later failure overwrites
                // an earlier message.
                _grandTotalFailure = "The lifetime grand totals could not be updated: " + exception.Message;
            }
        }

        // Without a stored chain state the chain is seeded from the last stored document response.
        private INorwayChainStateStore CreateChainStateStore(string registerId)
        {
            // The chain state file is kept per register under signaturechain in the client storage
            // path.
            string directory = Path.Combine(TrustedFiscalModule.GetClientStoragePath(), "signaturechain");
            return new NorwayChainStateFileStore(
                directory,
                registerId,
                () =>
                {
                    // This seed is read only when the state file is missing or deserialises to
                    // null. It takes the number and signature from the last stored document
                    // response.
                    FiscalResponse lastDocument = FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(false, true);
                    return (lastDocument?.FiscalDocumentNumber, lastDocument?.Signature);
                });
        }

        private FiscalResponse _getFiscalResponse()
        {
            // Number 0, no tax positions and an empty signature mark responses that are not part
            // of the signature chain.
            return FiscalResponseNorway.GetFiscalResponseNorway(0, null, 0L, string.Empty, GetUniqueCashRegisterId());
        }

        private void ValidateExport(IEnumerable<auditfile> files)
        {
            // Each export file is checked against the schema and reconciled; any problem refuses the export.
            List<string> problems = new List<string>();
            // Files are numbered from 1 in enumeration order. Problems from every file are
            // gathered before a single exception is thrown, so one message lists them all.
            int index = 0;
            foreach (auditfile file in files)
            {
                int batch = ++index;
                IReadOnlyList<string> schemaErrors = NorwaySaftValidator.Validate(file);
                problems.AddRange(schemaErrors.Select(e => $"[file {batch}] schema: {e}"));
                IReadOnlyList<string> reconciliationErrors = NorwaySaftReconciliation.Reconcile(file);
                problems.AddRange(reconciliationErrors.Select(r => $"[file {batch}] reconciliation: {r}"));
            }
            if (problems.Count > 0)
            {
                string message = "Norwegian SAF-T export failed pre-submission validation:" + Environment.NewLine
                               + string.Join(Environment.NewLine, problems);
                _logger.LogError("[TrustedFiscalModuleNorway.ExportSaft] {Message}", message);
                throw new InvalidOperationException(message);
            }
        }

        private string GetCompanyIdentificationString()
        {
            // Null when the client has no organisation-number identification.
            return Client.CompanyIdentification?.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.OrganizationIdentificationNumber)
                ?.Identification;
        }

        private SaftCollectionClientFactoryParameter BuildCollectionParameter(string userId, DateTime fromDate, DateTime tillDate, bool exportRawData)
        {
            // Matches BuildStreamParameter except for the writer type, so a change here must be
            // mirrored there to keep the validated and written exports alike.
            return new SaftCollectionClientFactoryParameter
            {
                CertificatePem = string.Empty,
                DocumentStorageProvider = FiscalStorageProvider.DocumentStorageProvider,
                AuditLogStorageProvider = TrustedFiscalModule.GetAuditLogStorageProvider(),
                Encoding = Encoding.UTF8,
                ExportRawData = exportRawData,
                FiscalClient = Client,
                FromDate = fromDate,
                ToDate = tillDate,
                IdentificationString = GetCompanyIdentificationString(),
                SaftWorkflowManagerType = SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose,
                TimeZoneInfo = GetTimeZoneInfoForModule(),
                UserId = userId
            };
        }

        private SaftStreamClientFactoryParameter BuildStreamParameter(string userId, DateTime fromDate, DateTime tillDate, bool exportRawData)
        {
            // Same values as the collection parameter, plus XmlZip as the writer; CertificatePem
            // is left empty in both.
            return new SaftStreamClientFactoryParameter
            {
                CertificatePem = string.Empty,
                DocumentStorageProvider = FiscalStorageProvider.DocumentStorageProvider,
                AuditLogStorageProvider = TrustedFiscalModule.GetAuditLogStorageProvider(),
                Encoding = Encoding.UTF8,
                ExportRawData = exportRawData,
                FiscalClient = Client,
                FromDate = fromDate,
                ToDate = tillDate,
                IdentificationString = GetCompanyIdentificationString(),
                SaftWorkflowManagerType = SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose,
                TimeZoneInfo = GetTimeZoneInfoForModule(),
                UserId = userId,
                WriterType = SaftWriterTypesEnum.XmlZip
            };
        }
    }
}
