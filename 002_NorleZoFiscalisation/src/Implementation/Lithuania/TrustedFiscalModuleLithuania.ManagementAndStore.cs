/*
 * Handles maintenance, reporting and storage for the Lithuanian fiscal module: test-only resets of
 * the security module stick and of the cloud-side data, reading every stick parameter, building
 * fiscal reports, exporting and writing ECJ files, storing documents and checking transport
 * certificate expiry. Each report method gathers its data first, then stores a Report document
 * through this module's StoreDocument or through another module's, and finally copies numbers from
 * that response into the report. DoStoreDocument signs and saves only the configured fiscal
 * document types and passes each result to _CallReceiptEngine. That method renders the receipt
 * with a script engine that is created once and reused, and writes the ECJ text when a
 * CloudArchive license is present. The methods share ClientConfiguration, the utility service that
 * hands out security module proxies, and the cached script engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Microsoft.ClearScript.V8;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QRCoder;
using NorleZo.Common;
using NorleZo.Common.Licensing;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Implementation.Lithuania.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.EcjStorage;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ReceiptEngine;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania
        : TrustedFiscalModuleImplementationBase<
            ClientConfigurationLithuania,
            LithuaniaFiscalisationRequiredAttribute,
            LithuaniaFiscalProperties
        >,
            IDisposable
    {
        /// <summary>
        /// Test clients only. The stick is wiped with the DeleteAll init parameter and its answer
        /// is checked before any local state changes. Only after that is the transport certificate
        /// removed and the registration data in the configuration cleared.
        /// </summary>
        public void ResetStick()
        {
            if (!FiscalClient.TestClient)
            {
                throw new InvalidOperationException(
                    "Reset stick only supported for test clients."
                );
            }
            // useNewAvailableStickIfNotFound requests a proxy even for a stick other than the one currently
            // bound, so a mismatched test stick can still be reset.
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(useNewAvailableStickIfNotFound: true, returnExistingIfAlreadyInUse: false);
            var smResetResponse = smProxy.SetInitParam(
                InitParamCode.DeleteAll
            );
            _iEkaUtilityService.CheckAndLogStickError(
                smResetResponse.AnswerData.Error,
                "Reset stick failed"
            );
            // A failure while looking up or removing the certificate is only logged, so the
            // configuration reset below still runs. The stored serial number is cleared only when
            // removal succeeds.
            try
            {
                if (
                    !string.IsNullOrEmpty(
                        ClientConfiguration.TransportCertificateSerialNumber
                    )
                )
                {
                    var cert = _iEkaUtilityService.GetTransportCertificate();
                    _trustedCertificateStore.RemoveCertificate(cert);
                    ClientConfiguration.TransportCertificateSerialNumber = string.Empty;
                }
            }
            catch
            {
                _logger.LogWarning(
                    "Transport certificate can't be deleted because it wasn't found."
                );
            }
            // Clears the activation flag and every registration identifier kept for the register
            // and the stick. StoreConfiguration then persists the cleared values.
            ClientConfiguration.SuccessfullActivateAtIeka = false;
            ClientConfiguration.CashRegisterRegistrationNo = string.Empty;
            ClientConfiguration.CashRegisterRegistrationId = string.Empty;
            ClientConfiguration.SecurityModuleRegistrationNo = string.Empty;
            ClientConfiguration.IekaSecurityModuleCertificateId = string.Empty;
            StoreConfiguration(ClientConfiguration);
        }

        /// <summary>
        /// Test clients only. Authenticates a cloud connector with the module's cloud API key and
        /// secret, then sends a DELETE to the terminal's reset path, which is keyed by
        /// UniqueClientId.
        /// </summary>
        public void ResetLtDb()
        {
            if (!FiscalClient.TestClient)
            {
                throw new InvalidOperationException(
                    "Reset lt db only supported for test clients."
                );
            }

            // If Delete throws, SignOut is skipped. Any failure is logged with its exception, but
            // callers receive a new InvalidOperationException that carries only the message, not
            // the original exception.
            try
            {
                var cloudConnector = new CloudConnector(
                    _logger,
                    "FiscalModulCreator",
                    CloudService.ProxyConfiguration
                );
                cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

                cloudConnector.Delete($"configuration/lt/terminal/{Client.UniqueClientId}/reset-lt-db");

                cloudConnector.SignOut();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Could not reset lt db.");
                throw new InvalidOperationException("Could not reset lt db.");
            }
        }

        /// <summary>
        /// Merges the stick's counters with audit-log figures. Day sales and tax, plus the grand
        /// totals, come from the stick document info and are rounded by _RoundIeka. Drawer openings
        /// and canceled receipts are counted from audit entries since the last closing.
        /// </summary>
        private LtResponseValues GetResponseParams(
            SmDocumentInfoBase stickDocumentInfo,
            Fiscalisation.Model.Document.Document document
        )
        {
            var ltResponseParams = new LtResponseValues();

            ltResponseParams.DayTotalSalesAmount = _RoundIeka(stickDocumentInfo.SalesAmount);
            ltResponseParams.DayTotalSalesTaxAmount = _RoundIeka(stickDocumentInfo.SalesTaxAmount);

            // The last closing time is read once, so both audit-log queries below use the same
            // time window.
            var lastClosureTime = TrustedFiscalModule
                .FiscalStorageProvider.DocumentStorageProvider.GetLastClosingDateTime();

            ltResponseParams.DayCashDrawerOpenings = GetAuditLogEntriesSinceLastEod(
                document,
                lastClosureTime,
                LogEntryType.DrawerOpen
            ).Count();

            var canceledReceipts = GetAuditLogEntriesSinceLastEod(
                document,
                lastClosureTime,
                LogEntryType.CancellationReceiptNotInCloud
            );

            // Worked example: canceled entries with amounts 5.00, null and 2.50 give a quantity of
            // 3 and a summed amount of 7.50, because a null amount counts as 0.
            ltResponseParams.DayCanceledReceiptsDocumentsQuantity = canceledReceipts.Count;

            ltResponseParams.DayCanceledReceiptsDocumentsAmount = _RoundIeka(
                canceledReceipts.Sum(x => x.Amount ?? 0));

            ltResponseParams.GrandTotalOfSales = _RoundIeka(stickDocumentInfo.GtSalesAmount);
            ltResponseParams.GrandTotalOfSalesTax = _RoundIeka(stickDocumentInfo.GtSalesTaxAmount);

            return ltResponseParams;
        }

        /// <summary>
        /// Returns every ParamIdCode value read from the stick, keyed by the enum member name. A
        /// null proxy is rejected before any reads are attempted.
        /// </summary>
        public Dictionary<string, object> GetParamStick()
        {
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(returnExistingIfAlreadyInUse: false);
            if (smProxy == null)
            {
                throw new InvalidOperationException(
                    "Security module stick cannot be accessed."
                );
            }

            var result = new Dictionary<string, object>();

            // Loop through all ParamIdCode values
            foreach (ParamIdCode paramId in Enum.GetValues(typeof(ParamIdCode)))
            {
                // Get the parameter type
                var paramTypeCode = EnumHelper.GetParamTypeForParamId(paramId);

                // Get the appropriate C# type for the parameter type
                var targetType = EnumHelper.GetTypeFromParamTypeCode(paramTypeCode);

                // For generic methods, we need to use reflection to call the method with the correct type
                var getParamValueMethod = smProxy.GetType().GetMethod("GetParamValue");
                // GetParamValue is generic, so for each parameter it is closed over the C# type
                // mapped from that parameter's type code and then called through reflection. Any
                // exception the call throws reaches the caller wrapped in
                // TargetInvocationException.
                var genericMethod = getParamValueMethod.MakeGenericMethod(targetType);

                // Call the method with the parameter ID
                var value = genericMethod.Invoke(smProxy, new object[] { paramId });

                // Add the result to the dictionary
                result.Add(paramId.ToString(), value);
            }

            // Each value is stored as a boxed object of its mapped type, so callers must cast it
            // back to use it.
            return result;
        }

        /// <summary>
        /// Gets fiscal report detailed data.
        /// </summary>
        /// <param name="reportIdFrom">The ID of the first report to include.</param>
        /// <param name="reportIdTo">The ID of the last report to include.</param>
        /// <returns>LithuaniaFiscalReportDetailed instance</returns>
        public LithuaniaFiscalReportDetailed GetFiscalReportDetailed(
            int reportIdFrom,
            int reportIdTo,
            TrustedFiscalModule trustedFiscalModule = null
        )
        {
            // Requires the Initialized state. Builds the detailed report for the given id range,
            // then stores a Report document whose Notes hold the operation name. The response
            // numbers are then copied into the report. When trustedFiscalModule is given, the
            // document is stored through that module.
            if (FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException(
                    "System must be initialized first."
                );
            }

            var report = _GetFiscalReportDetail(reportIdFrom, reportIdTo);
            var response = _SendFiscalReportDocument("IŠSAMI FISKALINĖ ATASKAITA", trustedFiscalModule);
            SetReportResponseValues(report, response);

            return report;
        }

        /// <summary>
        /// Date-range form of the detailed report. It follows the same order: state check, report
        /// data, stored Report document, then response values.
        /// </summary>
        public LithuaniaFiscalReportDetailed GetFiscalReportDateDetailed(
            DateTime fromDate,
            DateTime tillDate,
            TrustedFiscalModule trustedFiscalModule = null
        )
        {
            if (FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException(
                    "System must be initialized first."
                );
            }

            var report = _GetFiscalReportDetail(fromDate: fromDate, tillDate: tillDate);
            var response = _SendFiscalReportDocument("IŠSAMI FISKALINĖ ATASKAITA", trustedFiscalModule);
            SetReportResponseValues(report, response);

            return report;
        }

        /// <summary>
        /// Gets fiscal report summary data.
        /// </summary>
        /// <param name="reportIdFrom">The ID of the first report to include.</param>
        /// <param name="reportIdTo">The ID of the last report to include.</param>
        /// <returns>LithuaniaFiscalReportSummary instance</returns>
        public LithuaniaFiscalReportSummary GetFiscalReportSummary(
            int reportIdFrom,
            int reportIdTo,
            TrustedFiscalModule trustedFiscalModule = null
        )
        {
            // Summary report for an id range. It uses the same flow as the detailed report, with
            // the summary operation name in the document's Notes.
            if (FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException(
                    "System must be initialized first."
                );
            }

            var report = _GetFiscalReportSummary(reportIdFrom, reportIdTo);
            var response = _SendFiscalReportDocument("SUMINĖ FISKALINĖ ATASKAITA", trustedFiscalModule);
            SetReportResponseValues(report, response);

            return report;
        }

        /// <summary>
        /// Date-range form of the summary report. Apart from the range, it matches the id-range
        /// form.
        /// </summary>
        public LithuaniaFiscalReportSummary GetFiscalReportDateSummary(
            DateTime fromDate,
            DateTime tillDate,
            TrustedFiscalModule trustedFiscalModule = null
        )
        {
            if (FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException(
                    "System must be initialized first."
                );
            }

            var report = _GetFiscalReportSummary(fromDate: fromDate, tillDate: tillDate);
            var response = _SendFiscalReportDocument("SUMINĖ FISKALINĖ ATASKAITA", trustedFiscalModule);
            SetReportResponseValues(report, response);

            return report;
        }
        
        /// <summary>
        /// Writes one zip entry per ECJ item, named by its key, into the caller's stream, and
        /// returns how many entries were written. An empty result still produces a valid zip and
        /// returns 0.
        /// </summary>
        public int GetEcjZipStream(
            Stream stream,
            DateTime? fromDate,
            DateTime? tillDate
        )
        {
            var ecjData = _ecjStorage.GetEcjFiles(fromDate, tillDate);
            if (ecjData == null)
            {
                throw new InvalidOperationException("ECJ files cannot be retrieved!");
            }

            int count = 0;

            // The archive is opened with leaveOpen set to true, so the caller's stream stays
            // usable afterwards. The archive's directory is only written when this using block
            // ends, so the stream must not be read before this method returns.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true, Encoding.UTF8))
            {
                foreach (var kvp in ecjData)
                {
                    var entry = archive.CreateEntry(kvp.Key);

                    using (var entryStream = entry.Open())
                    {
                        _WriteStreamToString(entryStream, kvp.Value);
                    }
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Passes the receipt text to ECJ storage, together with the cloud service, the license
        /// consumer id, the license key and the cloud API credentials.
        /// </summary>
        public void WriteEcjFile(string receiptText)
        {
            _ecjStorage.WriteEcjFile(receiptText, CloudService, Client.LicenseConsumerId, Client.LicenseKey, CloudApiKey,
                CloudApiSecret);
        }

        /// <summary>
        /// Copies numbers from the stored Report document's response into the report. A missing
        /// non-fiscal document number becomes 0 through GetValueOrDefault.
        /// </summary>
        private void SetReportResponseValues(
            LithuaniaFiscalReportBase report,
            FiscalResponse response
        )
        {
            report.NonFiscalSerialNumber = FiscalResponseLithuania
                .DayNonFiscalDocNr(response)
                .GetValueOrDefault();
            report.ClosingReportNumber = FiscalResponseLithuania.ClosingReportNumber(
                response
            );
            report.CommonDocumentNumber = response.FiscalDocumentNumber;
        }

        #region ITrustedFiscalModuleImplementation

        /// <summary>
        /// Reads the stick's current general sales counter through a new proxy request, then passes
        /// it to the Lithuanian validator with the country properties, the client and the "Returns"
        /// argument.
        /// </summary>
        protected override List<DocumentValidationError> ValidateDocumentImplementation(
            Fiscalisation.Model.Document.Document document,
            bool reprintDocument = false,
            ReprintType? reprintType = null
        )
        {
            var smProxy = _iEkaUtilityService.GetSecurityModuleProxy(returnExistingIfAlreadyInUse: false);
            var currentGenCountersSalesAmount = smProxy.GetParamValue<decimal>(
                ParamIdCode.CurrentGenCountersSalesAmount
            );

            return LithuaniaValidation.ValidateDocument(
                document,
                CountryProperties,
                FiscalClient,
                currentGenCountersSalesAmount,
                "Returns"
            );
        }

        /// <summary>
        /// Produces a response whose numeric fields are 0 and whose text fields are empty; only the
        /// unique cash register id is filled in.
        /// </summary>
        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return _getFiscalResponse();
        }

        /// <summary>
        /// Lists the two transaction types to exclude from revenue, each paired with the flag value
        /// the base class expects.
        /// </summary>
        protected override List<(
            BusinessTransactionType,
            bool
        )> GetItemsExcludedFromRevenue()
        {
            return new List<(BusinessTransactionType, bool)>
            {
                (BusinessTransactionType.SalesPromoted, false),
                (BusinessTransactionType.ReceiptGift, true)
            };
        }

        #endregion

        protected override IAuthorityCommunicationStatusReport AuthorityCommunicationStatusReport =>
            _authorityCommunication;

        /// <summary>
        /// The round-trip "O" format starts with yyyy-MM-ddTHH:mm:ss. Keeping the first 19
        /// characters drops the fractional seconds and the time zone offset.
        /// </summary>
        private String _formatIso8601Date(DateTime date)
        {
            return date.ToString("O").Substring(0, 19);
        }

        /// <summary>
        /// A null reprint type means the document is not a reprint, so the result is false. Copy
        /// and None both return true, and every other reprint type returns false.
        /// </summary>
        private static bool IsCopy(ReprintType? reprintType)
        {
            if (reprintType == null)
            {
                return false;
            }

            return reprintType is ReprintType.Copy or ReprintType.None;
        }

        private bool IekaIsOffline()
        {
            return _authorityCommunication.IsServiceOffline();
        }

        /// <summary>
        /// Requires the Initialized state. Fiscal document types are converted, signed and saved,
        /// and then rendered through the receipt engine. If signing returns null, rendering is
        /// skipped and null is returned. All other document types are not signed and get an empty
        /// response that carries only the printing fields.
        /// </summary>
        private FiscalResponse DoStoreDocument(
            Fiscalisation.Model.Document.Document document,
            bool cancelDocument = false
        )
        {
            if (FiscalClientStatus.State != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException(
                    "System must be initialized first."
                );
            }

            FiscalResponse fiscalResponse;

            // Some other type of documents will not be signed and such
            if (
                document.DocumentType.In(
                    CountryProperties.FiscalDocumentTypes
                )
            )
            {
                fiscalResponse = _ConvertAndSignAndSaveAsFiscalFile(document, cancelDocument);
                if (document != null && fiscalResponse != null)
                {
                    _logger.LogDebug("[Storing document] _CallReceiptEngine");
                    fiscalResponse = _CallReceiptEngine(document, fiscalResponse);
                }

                return fiscalResponse;
            }
            else
            {
                _logger.LogDebug(
                    $"Document with guid '{document.DocumentGuid}' and type '{document.DocumentType}' not signed."
                );

                var printingFields = PopulatePrintingFields(document, null, null, cancelDocument);
                return _getFiscalResponse(printingFields);
            }
        }

        /// <summary>
        /// Stores a Report document stamped with the current time converted to the Europe/Vilnius
        /// time zone. It goes through this module or, when given, through another module.
        /// </summary>
        private FiscalResponse _SendFiscalReportDocument(
            string operationName,
            TrustedFiscalModule trustedFiscalModule = null
        )
        {
            var clientTime = System.TimeZoneInfo.ConvertTime(DateTimeOffset.Now, System.TimeZoneInfo.FindSystemTimeZoneById("Europe/Vilnius"));
            var doc = new Fiscalisation.Model.Document.Document
            {
                DocumentGuid = Guid.NewGuid(),
                BookDate = clientTime,
                CreateDate = clientTime,
                DocumentType = DocumentType.Report,
                Notes = operationName,
            };
            // For another module, the document takes that module's UniqueClientId and the current
            // Unix time in seconds as its start time.
            if (trustedFiscalModule != null)
            {
                doc.UniqueClientId = trustedFiscalModule.UniqueClientId;
                doc.FiscalDocumentStartTime = DateTimeOffset.Now.ToUnixTimeSeconds();
            }

            return trustedFiscalModule == null ? StoreDocument(doc) : trustedFiscalModule.StoreDocument(doc);
        }

        /// <summary>
        /// Renders a stored fiscal document through the JavaScript receipt bridge and returns the
        /// response it was given, unchanged. A null response returns null straight away.
        /// </summary>
        private FiscalResponse _CallReceiptEngine(
            Fiscalisation.Model.Document.Document document,
            FiscalResponse response
        )
        {
            if (response == null)
            {
                return null;
            }
            // The V8 engine is created and loaded with bundle.js, from
            // ExternalLibraries/ReceiptEngine under the application base directory, only on the
            // first call. Later calls reuse the same instance.
            if (_v8ScriptEngine == null)
            {
                _v8ScriptEngine = new V8ScriptEngine();
                _v8ScriptEngine.Execute(File.ReadAllText(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExternalLibraries", "ReceiptEngine", "bundle.js")));
            }
            string result =
                _v8ScriptEngine.Script.receiptBridge.ping();
            Console.WriteLine(result);
            // The document, its response and the client are wrapped together and serialized with
            // camel-case property names. That JSON is what generateSync receives.
            var storedDocument = new StoredDocumentFull(document, response, FiscalClient);
            var jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                Formatting = Newtonsoft.Json.Formatting.Indented
            };
            var json = JsonConvert.SerializeObject(storedDocument, jsonSettings); 
            // The options ask generateSync for ECJ and HTML output written to a stream, with no
            // file and no text receipt.
            var ecjJson = JsonConvert.SerializeObject(new
            {
                createForFile = false,
                createEcj = true,
                createTextReceipt = false,
                createHtmlReceipt = true,
                printToStream = true
            });
            string receipt = _v8ScriptEngine.Script.receiptBridge.generateSync(json, ecjJson);
            var receiptResultJsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            };
            // The ECJ text is written only when the client holds a license whose name starts with
            // "CloudArchive". A null license list yields null through the ?. operator, so the
            // write is skipped.
            var availableLicenses = ClientLicensing.GetClientLicenseAccessLicenses(FiscalClient.UniqueClientId, FiscalClient.LicenseConsumerId, FiscalClient.LicenseKey);
            var archive = availableLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

            if (!String.IsNullOrEmpty(archive))
            {
                {
                    var receiptResult =
                        JsonConvert.DeserializeObject<ReceiptResult>(receipt, receiptResultJsonSettings);
                    WriteEcjFile(receiptResult.Text);
                }
            }
            return response;
        }

        /// <summary>
        /// Fills only the cash register id and the optional printing fields. Every other argument
        /// is 0, null or empty.
        /// </summary>
        private FiscalResponse _getFiscalResponse(Dictionary<string, string> printingFields = null)
        {
            return FiscalResponseLithuania.GetFiscalResponseLithuania(0,
                null, 0, "", GetUniqueCashRegisterId(), printingFields
                , string.Empty, string.Empty, string.Empty, string.Empty
                , string.Empty, 0, null, "", "");
        }

        /// <summary>
        /// Renewal runs only when the validity check reports that the certificate is close to
        /// expiry. Authentication and update errors are logged but not rethrown, so the caller
        /// continues either way.
        /// </summary>
        private void _CheckAndUpdateTransportCertificate(CloudConnector cloudConnector)
        {
            if (_CheckTransportCertificateValidity(out var certificate))
            {
                try
                {
                    cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);
                    _UpdateTransportCertificate(cloudConnector, certificate);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to update transport certificate renewal process");
                }
            }
        }

        /// <summary>
        /// Returns true only when a certificate is found and expires within 14 days. Example:
        /// NotAfter 10 days ahead gives 10, which is at most 14, so the result is true and a
        /// warning is logged. At 30 days the result is false and the message is logged at Debug
        /// level. An already expired certificate has negative days and also returns true.
        /// </summary>
        private bool _CheckTransportCertificateValidity(out X509Certificate2 certificate)
        {
            certificate = null;
            try
            {
                certificate = _iEkaUtilityService.GetTransportCertificate();
                if (certificate != null)
                {
                    var daysUntilExpiry = certificate.NotAfter - DateTime.Now;
                    var needsRenewal = daysUntilExpiry.TotalDays <= 14;

                    _logger.Log(
                        needsRenewal ? LogLevel.Warning : LogLevel.Debug,
                        $"Transport certificate will expire in {daysUntilExpiry.TotalDays:F0} days on {certificate.NotAfter:yyyy-MM-dd}. Certificate serial number: {certificate.SerialNumber}"
                    );

                    return needsRenewal;
                }

                // A missing certificate, or an exception while reading it, returns false, so no
                // renewal is attempted.
                _logger.LogError("Transport certificate not found or could not be retrieved");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to check transport certificate validity");
            }

            return false;
        }

        /// <summary>
        /// leaveOpen is set so that disposing the writer does not close the zip entry stream, which
        /// the caller's using block closes. Encoding.UTF8 carries a preamble, so each entry written
        /// at position 0 begins with a UTF-8 byte order mark.
        /// </summary>
        private static void _WriteStreamToString(Stream stream, string content)
        {
            using var writer = new StreamWriter(stream, System.Text.Encoding.UTF8, 4096, leaveOpen: true);
            writer.Write(content);
            writer.Flush();
        }
    }
}
