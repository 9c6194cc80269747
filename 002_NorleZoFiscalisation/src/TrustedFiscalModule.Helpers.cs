/*
 * Books cash movements as single-position closing-book documents and gathers recent client and log
 * files for a support package. Also fills missing VAT amounts on document positions and payments,
 * and stamps responses with timing data and a test marker. Pushes receipt IDs and initialization
 * dates to the cloud archive and reads the initialization date back from it. Guards client-state
 * transitions and derives dates from stored documents and VAT definitions. The payout path runs
 * CreateDocument first, so the new document can carry the fiscal number, revision and start time
 * from that response, and then hands the document to StoreDocument. The cloud paths run only when
 * the module has cloud archiving enabled, and the initialization-date calls also need
 * FiscalClientStatus to report that a cloud connection is possible.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Common.Licensing;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage;

namespace NorleZo.Fiscalisation
{
    public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
    {
        private static readonly Version _autoMigrateInitializationDateBeforeVersion = new Version("1.11.7.0");

        /// <summary>
        /// Builds one booking position whose amount is the sum of all given payments and copies
        /// each payment into a DocumentPayment, then stores the document. The fiscal number,
        /// revision and start time come from the ClosingBook response created first, so
        /// CreateDocument must run before the document is assembled.
        /// </summary>
        private FiscalResponse _ClosingBookPayOut(
            User user,
            BusinessTransactionType businessTransactionType,
            string documentCaption,
            List<Payment> paymentsToBook,
            string reason = "",
            string documentNumber = null,
            Guid? documentGuid = null,
            string documentId = null,
            string applicationVersion = null)
        {
            FiscalResponse response = CreateDocument(DocumentType.ClosingBook);
            // Sum of an empty list is 0, which gives a zero-value position. Example: payments of
            // 20.00 and 30.50 give 50.50, booked below as both gross and net with tax 0.
            decimal amountToBook = paymentsToBook.Sum(payment => payment.Amount);

            // A caller-supplied GUID is reused, and DocumentId below is its string form, so both
            // identifiers of the stored document always match.
            Guid bookingGuid = documentGuid ?? Guid.NewGuid();
            // The payout is booked at the country's tax-free VAT definition, which is why the
            // position has zero tax and equal net and gross values. TaxFreeVat is optional: without
            // it (no fiscalisation) VAT identification 0 at 0 % is booked.
            var vat = _fiscalModule.CountryProperties.TaxFreeVat;

            Dictionary<string, string> additionalFields = null;

            // The reason is attached only when non-empty; otherwise the position's
            // AdditionalFields stays null. Keys are compared case-insensitively.
            if (!string.IsNullOrEmpty(reason))
            {
                additionalFields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                additionalFields.Add("Reason", reason);
            }

            // CreateDate and BookDate each read DateTimeOffset.Now separately, so they can differ
            // by a few ticks. ApplicationVersion is null when the cash register or its software is
            // missing.
            var document = new Model.Document.Document
            {
                ApplicationVersion = Client.CashRegister?.Software?.Version,

                DocumentGuid = bookingGuid,
                DocumentId = bookingGuid.ToString(),
                DocumentNumber = documentNumber,
                DocumentType = DocumentType.ClosingBook,
                UniqueClientId = Client.UniqueClientId,
                User = user,

                CreateDate = DateTimeOffset.Now,
                BookDate = DateTimeOffset.Now,
                PositionCount = 1u,

                FiscalDocumentNumber = response.FiscalisationDocumentNumber,
                FiscalDocumentRevision = FiscalResponseGermany.FiscalDocumentRevision(response),
                FiscalDocumentStartTime = response.FiscalDocumentStartTime,

                Positions = new List<DocumentPositionBase>
                {
                    new DocumentPositionBooking
                    {
                        // The whole payout is one position with number 0, which matches
                        // PositionCount = 1 above.
                        BusinessTransactionType = businessTransactionType,
                        Caption = documentCaption,
                        GrossValue = amountToBook,
                        NetValue = amountToBook,
                        TaxValue = 0,
                        VatIdentification = vat?.VatIdentification ?? 0,
                        VatPercent = vat?.VatPercent ?? 0,
                        PositionNumber = 0,
                        AdditionalFields = additionalFields
                    }
                },
                Payments = paymentsToBook.Select(
                        p =>
                        {
                            // For Italy the readable payment identifier is replaced by the fixed
                            // text "CashMovement". When the country properties are null, the
                            // comparison with Italy is true, so the original identifier is kept.
                            var docPayment = new DocumentPayment
                            {
                                Amount = p.Amount,
                                Caption = p.Caption,
                                CurrencyIsoCode = p.CurrencyIsoCode,
                                ForeignAmountExchangeRate = p.ForeignAmountExchangeRate,
                                ForeignAmount = p.ForeignAmount,
                                UniqueReadablePaymentIdentifier = GetFiscalCountryProperties()?.FiscalCountry != FiscalCountry.Italy
                                    ? p.UniqueReadablePaymentIdentifier
                                    : "CashMovement",

                                PaymentType = p.PaymentType,

                                TaxValue = p.TaxValue,

                                VatIdentification = p.VatIdentification,
                                VatPercent = p.VatPercent
                            };

                            if (!string.IsNullOrEmpty(p.VoucherId))
                            {
                                docPayment.AdditionalFields.Add("VoucherId", p.VoucherId);
                            }

                            return docPayment;
                        })
                    .ToList()
            };

            // An explicit version overrides the cash-register version set in the initializer,
            // because it is assigned after construction.
            if (applicationVersion != null)
            {
                document.ApplicationVersion = applicationVersion;
            }

            return StoreDocument(document);
        }

        /// <summary>
        /// The cloud service can raise this for other clients, so only failures for this client's
        /// ID clear the connect flag. Nothing in this handler sets the flag back to true.
        /// </summary>
        private void CloudServiceOnAuthenticationFailure(object sender, AuthenticationFailureEventArgs args)
        {
            if (args.UniqueClientId == Client.UniqueClientId)
            {
                _cloudCanConnect = false;
            }
        }

        /// <summary>
        /// Maps each full path to its name inside the package: client files have the client storage
        /// path replaced by the client GUID, and log files have the log path replaced by "log".
        /// Example: with base path D:\s\c, D:\s\c\a\b.json becomes "&lt;guid&gt;\a\b.json". Only
        /// files last written on or after the local date ten days before today are included,
        /// compared by date only.
        /// </summary>
        private Dictionary<string, string> _GenerateSupportPackageFileList(
            Guid uniqueClientId,
            string logFilePath = "")
        {
            Dictionary<string, string> filesInClientDataPath = null;
            string baseDirClient = GetClientStoragePath();
            if (Directory.Exists(baseDirClient))
            {
                filesInClientDataPath = Directory
                    .GetFiles(baseDirClient, "*", SearchOption.AllDirectories)
                    .Where(x => new FileInfo(x).LastWriteTime.Date >= DateTime.Today.Date.AddDays(-10))
                    .ToDictionary(key => key, val => val.Replace(baseDirClient, uniqueClientId.ToString()));
            }
            
            // A non-empty logFilePath replaces the default Log folder under the storage base path.
            var logPath = Path.Combine(GetStorageBasePath(), "Log");
            if (!string.IsNullOrEmpty(logFilePath))
            {
                logPath = logFilePath;
            }

            if (filesInClientDataPath == null)
            {
                filesInClientDataPath = new Dictionary<string, string>();
            }

            if (Directory.Exists(logPath))
            {
                foreach (var f in Directory
                    .GetFiles(logPath, "*", SearchOption.AllDirectories)
                    .Where(x => new FileInfo(x).LastWriteTime.Date >= DateTime.Today.Date.AddDays(-10)))
                {
                    // The check skips paths already taken from the client folder, such as when the
                    // log folder lies inside it, so ToDictionary keys stay unique and Add does not
                    // throw.
                    if (!filesInClientDataPath.ContainsKey(f)) filesInClientDataPath.Add(f, f.Replace(logPath, "log"));
                }
            }

            return filesInClientDataPath;
        }

        #region Document computation helpers
        /// <summary>
        /// Fills only values that are still zero, deriving them from their counterpart and rounding
        /// to the country's amount decimal places. Values that are already set are never
        /// overwritten. With NoCalculation the document is left unchanged.
        /// </summary>
        private void _AutomaticVatCalculation(Model.Document.Document document)
        {
            if (document.AutomaticVatCalculation == AutomaticVatCalculation.NoCalculation)
            {
                return;
            }

            foreach (var position in document
                .Positions
                .Where(w => w is DocumentPositionVatPosition)
                .Cast<DocumentPositionVatPosition>())
            {
                // Is null for VAT positions that are not item positions; the base-value branches
                // below are then skipped.
                var positionItem = position as DocumentPositionItemBase;

                if (document.AutomaticVatCalculation == AutomaticVatCalculation.GrossValueCalculation)
                {
                    if (position.NetValue != 0 &&
                        position.GrossValue == 0)
                    {
                        position.GrossValue = Math.Round(
                            Vat.GetGrossValue(position.VatPercent,
                                position.NetValue,
                                position.VatPercent2),
                            ModulImplementation.CountryProperties.AmountDecimalPlaces);
                    }

                    if (positionItem != null &&
                        positionItem.BaseNetValue != 0 &&
                        positionItem.BaseGrossValue == 0)
                    {
                        positionItem.BaseGrossValue = Math.Round(
                            Vat.GetGrossValue(positionItem.VatPercent,
                                positionItem.BaseNetValue,
                                positionItem.VatPercent2),
                            ModulImplementation.CountryProperties.AmountDecimalPlaces);
                    }
                }
                else if (document.AutomaticVatCalculation == AutomaticVatCalculation.NetValueCalculation)
                {
                    if (position.GrossValue != 0 &&
                        position.NetValue == 0)
                    {
                        position.NetValue = Math.Round(
                            Vat.GetNetValue(position.VatPercent,
                                position.GrossValue,
                                position.VatPercent2),
                            ModulImplementation.CountryProperties.AmountDecimalPlaces);
                    }

                    if (positionItem != null &&
                        positionItem.BaseGrossValue != 0 &&
                        positionItem.BaseNetValue == 0)
                    {
                        positionItem.BaseNetValue = Math.Round(
                            Vat.GetNetValue(positionItem.VatPercent,
                                positionItem.BaseGrossValue,
                                positionItem.VatPercent2),
                            ModulImplementation.CountryProperties.AmountDecimalPlaces);
                    }
                }

                // This runs after the gross or net value has been filled in, so it uses the
                // computed values. Example: net 10.00, gross 11.90 and tax 0 give a tax value of
                // 1.90.
                if (position.NetValue != 0 &&
                    position.TaxValue == 0)
                {
                    position.TaxValue = position.GrossValue - position.NetValue;
                }
            }

            // The payment amount is treated as a gross value. Tax is computed only when the amount
            // is non-zero, a non-zero VAT percent is set and no tax value exists yet. TaxValue2 is
            // assigned together with it.
            foreach (var payment in document.Payments)
            {
                if (payment.Amount != 0 &&
                    payment.VatPercent != null &&
                    payment.VatPercent != 0 &&
                    (payment.TaxValue == null || payment.TaxValue == 0))
                {
                    payment.TaxValue = Vat.GetTaxValueFromGrossValue(payment.VatPercent.Value, payment.Amount, payment.VatPercent2);
                    payment.TaxValue2 = Vat.GetTaxValue2FromGrossValue(payment.VatPercent.Value, payment.Amount, payment.VatPercent2);
                }
            }
        }


        /// <summary>
        /// Tags the error with its position for the caller, e.g. source "PositionNumber: 3" at
        /// position level.
        /// </summary>
        private DocumentValidationError _GetPositionValidationError(
            string text,
            int positionNumber)
        {
            return new DocumentValidationError(errorLevel: ErrorLevel.Error,
                errorText: text,
                errorSource: "PositionNumber: " + positionNumber,
                level: DocumentLevel.Position);
        }
        #endregion

        /// <summary>
        /// A null response is passed through unchanged, so callers can wrap any call result. The
        /// completion time is taken here, at the end of the request.
        /// </summary>
        private FiscalResponse _AddCountryAgnosticData(
            FiscalResponse response,
            DateTime requestTime,
            Model.Document.Document document = null)
        {
            if (response == null)
            {
                return response;
            }

            response.RequestTime = requestTime;
            response.RequestCompletionTime = DateTime.Now;

            if (document != null)
            {
                if (document.ProcessStartDate != null)
                {
                    // Stored as Unix seconds of the UTC instant, so the document's offset does not
                    // change the value.
                    response.ProcessStartTime = document.ProcessStartDate.Value.ToUniversalTime().ToUnixTimeSeconds();
                }
            }

            

            // Test clients get a visible marker: an empty message becomes "***Test***", while
            // "Hello" becomes "***Test:Hello".
            if (Client.TestClient)
            {
                if (string.IsNullOrEmpty(response.PrintMessage))
                {
                    response.PrintMessage = "***Test***";
                }
                else
                {
                    response.PrintMessage = $"***Test:" + response.PrintMessage;
                }
            }

            return response;
        }

        /// <summary>
        /// Runs only with the local receipt-ID provider and cloud archiving enabled. The Base62 ID
        /// is written to a file in the client's temp upload directory, then registered with the
        /// cloud service. The file name uses "I" and a timestamp down to five fraction digits, so
        /// IDs written within the same second get distinct names.
        /// </summary>
        private void _UpdateUniqueReceiptIdAtCloud(string uniqueReceiptIdBase62)
        {
            if (FiscalStorageProvider.UniqueReceiptIdProvider is LocalUniqueReceiptIdProvider &&
                _fiscalModule.CloudArchive)
            {
                var fileName = string.Format(
                    CloudStoreConstants.FS_FUNCTIONCALL_FILE_NAME_FORMAT,
                    "I",
                    DateTime.Now.ToString("yyyyMMddHHmmssfffff"));
                var path = Path.Combine(
                    _fiscalModule.CloudService.GetLocalClientTempUploadDirectory(FiscalClient.UniqueClientId),
                    fileName);
                FileOperation.WriteAllTextWithoutBuffering(path, uniqueReceiptIdBase62);

                var licenses = ClientLicensing.GetClientLicenseAccessLicenses(
                    FiscalClient.UniqueClientId,
                    FiscalClient.LicenseConsumerId,
                    FiscalClient.LicenseKey);
                // Picks the first licence starting with "CloudArchive"; this is null when none
                // matches or no licences were returned.
                var cloudArchiveLicense = licenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

                _fiscalModule.CloudService.AddNewFile(
                    FiscalClient.UniqueClientId,
                    _cloudApiKey,
                    _cloudApiSecret,
                    cloudArchiveLicense,
                    path);
            }
        }

        #region Client state validation
        /// <summary>
        /// Throws unless the state is exactly Initialized, so Decommissioned and every other state
        /// fail this check.
        /// </summary>
        private void _ValidateNotYetInitialized()
        {
            if (Client.FiscalClientState != FiscalClientState.Initialized)
            {
                throw new InvalidOperationException($"Client is not yet initialized.");
            }
        }

        /// <summary>
        /// Only Decommissioned throws; every other state passes.
        /// </summary>
        private void _ValidateAlreadyDecommissioned()
        {
            if (Client.FiscalClientState == FiscalClientState.Decommissioned)
                throw new InvalidOperationException("Client is already decommissioned.");
        }

        /// <summary>
        /// Throws only for Initialized; the other states, including Decommissioned, pass.
        /// </summary>
        private void _ValidateAlreadyInitialized()
        {
            if (Client.FiscalClientState == FiscalClientState.Initialized)
            {
                throw new InvalidOperationException($"Client is already initialized.");
            }
        }
        #endregion

        /// <summary>
        /// The two flags act independently: storeConfiguration updates the in-memory client and
        /// persists the date, and updateCloud queues a buffered POST with the date as a query
        /// parameter. With both flags false nothing happens.
        /// </summary>
        internal void DoSetInitializationDate(DateTimeOffset initializationDate,
            bool storeConfiguration, bool updateCloud)
        {
            if (storeConfiguration)
            {
                Client.InitializationDate = initializationDate;
                _updateInitializationDate(initializationDate);
            }

            if (updateCloud && _fiscalModule.CloudArchive && FiscalClientStatus.CloudConnectionPossible)
            {
                _fiscalModule.CallBufferedCloudFunction(new CloudFunctionCall
                {
                    FunctionRelativeUrl = "masterdata/terminals/" +
                                          Client.UniqueClientId +
                                          "/initializationDate",
                    Body = null,
                    Method = RestSharp.Method.POST,
                    Parameters = new List<CloudFunctionCallParameter>
                    {
                        new CloudFunctionCallParameter(
                            name: "initializationDate",
                            value: initializationDate,
                            type: RestSharp.ParameterType.QueryString)
                    }
                });
            }
        }

        /// <summary>
        /// Opens a separate connector for each call, authenticates it and disposes it after the
        /// single GET. Returns null when cloud archiving is off or no connection is possible;
        /// otherwise it returns whatever the server's value deserialises to.
        /// </summary>
        internal DateTimeOffset? GetServerInitializationDate()
        {
            if (_fiscalModule.CloudArchive &&
                FiscalClientStatus.CloudConnectionPossible)
            {
                using (var managementCloudConnector = new CloudConnector(_logger, "TrustedFiscalModule", _fiscalModule.CloudService?.ProxyConfiguration))
                {
                    managementCloudConnector.Authenticate(_cloudApiKey, _cloudApiSecret);
                    return managementCloudConnector.Get<DateTimeOffset?>(
                        "masterdata/terminals/" + Client.UniqueClientId.ToString() + "/insights/initialization"
                    );
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the latest last book date across all fiscal document types, or null when no type
        /// has a stored date. The type list is copied with ToArray before the loop.
        /// </summary>
        private DateTimeOffset? _GetLastBookDateForAnyFiscalDocumentType()
        {
            DateTimeOffset? result = null;
            foreach (var documentType in GetFiscalCountryProperties().FiscalDocumentTypes.ToArray())
            {
                var dateForDocType = FiscalStorageProvider.DocumentStorageProvider.GetLastBookDateForDocumentType(documentType);
                if (dateForDocType.HasValue)
                {
                    // DateTimeOffset compares by UTC instant, so dates with different offsets are
                    // ordered correctly.
                    if (!result.HasValue || result.Value < dateForDocType.Value)
                    {
                        result = dateForDocType;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Null counts as valid. Otherwise the stored offset must equal the zone's offset at that
        /// instant; for a zone with +01:00 standard time and +02:00 summer time, a winter instant
        /// passes with +01:00 and fails with +02:00.
        /// </summary>
        private static bool IsOffsetValidForTimeZone(DateTimeOffset? dto, TimeZoneInfo tz) {

            if (dto == null) return true;

            TimeSpan tzOffsetForDateTime = tz.GetUtcOffset(dto.Value.UtcDateTime);

            return dto.Value.Offset == tzOffsetForDateTime;
        }

        /// <summary>
        /// Checks only when the country requires a classification, and only for item positions. A
        /// null classification passes here; an unsupported value adds a position-level error with
        /// an empty source.
        /// </summary>
        private void ValidateItemTypeClassification(DocumentPositionBase position, List<DocumentValidationError> errorList)
        {
            if (_fiscalModule == null || _fiscalModule.CountryProperties == null || !_fiscalModule.CountryProperties.ItemTypeClassificationRequired)
            {
                return;
            }

            var positionItem = position as DocumentPositionItemBase;
            if (positionItem == null)
            {
                return;
            }

            if (positionItem.ItemTypeClassification != null) 
            {
                if(!_fiscalModule.CountryProperties.SupportedItemTypeClassification.Contains(positionItem.ItemTypeClassification.Value))
                {
                    errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "ItemTypeClassification is not supported!", ""));
                }
            }
        }

        /// <summary>
        /// Collects every ValidFrom and ValidTo, removes duplicates, sorts them and drops the
        /// latest one when there are at least two. Example: VAT A valid from T1 to T2 and B from T2
        /// to T3 give {T1, T2, T3}, and the result is {T1, T2}. A single distinct date is kept.
        /// </summary>
        private List<DateTimeOffset> _GetVatRateChangeDateTimes()
        {
            List<Vat> supportedVats = this.GetFiscalCountryProperties().SupportedVatDefinitions.ToList();
            List<DateTimeOffset> result = new List<DateTimeOffset>();
            foreach (var vat in supportedVats)
            {
                result.Add(vat.ValidFrom);
                result.Add(vat.ValidTo);
            }
            result = result.Distinct().ToList();
            result.Sort();
            if (result.Count >= 2)
                    result.RemoveAt(result.Count-1);
            return result; 
        }

        #region Electronic payment Method

        /// <summary>
        /// Any country other than Greece throws NotImplementedException; for Greece the call goes
        /// to the country implementation.
        /// </summary>
        public ElectronicPaymentResponse Pay(ElectronicPayment paymentData)
        {
            if (Client.FiscalCountry != FiscalCountry.Greece)
            {
                throw new NotImplementedException($"Payment only implemented for payment process in Greece.");
            }

            return ModulImplementation.Pay(paymentData);
        }
        #endregion
    }
}
