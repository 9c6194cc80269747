/*
 * Implements the closing cash lift and the housekeeping around a fiscal client. A cash lift checks
 * the payments and their voucher ids against the stored documents, optionally rebuilds the
 * payments from a stock count, and then books them as a cash withdrawal. The client-wide state
 * used here is `_fiscalModule`, `FiscalStorageProvider` and the cloud credentials. Other members
 * decide when a closing is due, look up country-specific fields and VAT, and log configuration
 * pushes. The rest uploads end-of-day files the cloud lacks, reports client status, records
 * version upgrades in the audit log and releases resources on dispose.
 */
using NorleZo.Cloud.Shared.Model.Monitoring;
using NorleZo.Common;
using NorleZo.Common.Licensing;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;
using NorleZo.Fiscalisation.Provider;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Extensions.Logging;
using User = NorleZo.Fiscalisation.Model.User;

namespace NorleZo.Fiscalisation
{
    public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
    {
        /// <summary>
        /// Checks the payments, chooses the payment list to book from `isStockAmount`, and books it
        /// through `_ClosingBookPayOut` as a cash withdrawal captioned "Cash lift". It stamps the
        /// request and completion times on the response.
        /// </summary>
        public FiscalResponse ClosingBookCashLift(User user, List<Payment> payments, bool isStockAmount, string documentNumber = null, Guid? documentGuid = null, string documentId = null, string applicationVersion = null)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            if (payments == null)
                throw new ArgumentNullException("payments");

            // Captured before validation and storage reads, so the response timing covers the
            // whole call including the booking.
            DateTime requestTime = DateTime.Now;

            // A null or empty identifier on any single payment rejects the whole call.
            if (payments.Count(c => string.IsNullOrEmpty(c.UniqueReadablePaymentIdentifier)) > 0)
                throw new InvalidDataException("You must set 'UniqueReadablePaymentIdentifier' at each payment to check.");

            // Voucher payments (TicketVoucher or FreeValueVoucher) need a VoucherId, because the
            // existence check below compares these ids.
            if (payments.Any(a =>
                a.PaymentType.In(PaymentType.TicketVoucher,
                    PaymentType.FreeValueVoucher)))
            {
                if (payments.Any(a =>
                    a.PaymentType.In(PaymentType.TicketVoucher,
                        PaymentType.FreeValueVoucher) && string.IsNullOrEmpty(a.VoucherId)))
                {
                    throw new InvalidDataException(
                        "You must set 'VoucherId' at each payment if type is single or multipurpose voucher");
                }
            }

            // The stored documents read here are the source of the vouchers booked earlier, for
            // both the existence check and the inversion below.
            var documents = FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments();

            if (payments.Any(a => a.PaymentType.In(PaymentType.TicketVoucher, PaymentType.FreeValueVoucher)))
            {
                var vouchersToCheck = payments
                    .Where(w => w.PaymentType.In(PaymentType.TicketVoucher, PaymentType.FreeValueVoucher))
                    .Select(s => s.VoucherId).ToList();
                // Payments without a PaymentType are skipped; voucher ids come from `GetVoucherId`
                // on the stored payments.
                var vouchersAvail = (documents.SelectMany(s => s.Payments)
                    .Where(w => w.PaymentType.HasValue && w.PaymentType.Value.In(PaymentType.TicketVoucher, PaymentType.FreeValueVoucher))
                    .Select(s => s.GetVoucherId())).ToList();
                // `Except` is a set difference, so duplicates in the sent list do not matter.
                // Example: sent {A, B} and stored {A} leaves B, which rejects the call.
                if (vouchersToCheck.Except(vouchersAvail).Any())
                {
                    throw new InvalidDataException(
                        "Every voucher id which is sent in payments must exist in payments which were send before this call for this open closing.");
                }
            }
            List<Payment> paymentForProsessing;
            if (isStockAmount)
            {
                // From here on, the result of `ClosingCashPointCheck` replaces the raw payments
                // for booking.
                paymentForProsessing = ClosingCashPointCheck(payments);
                if (paymentForProsessing.Any(a => a.PaymentType.In(PaymentType.FreeValueVoucher, PaymentType.TicketVoucher))) // The user move a voucher to this Cash point -> must inverted out in openings from cash register
                {
                    // Non-voucher entries of the check result are kept as they are. Its voucher
                    // entries are dropped and replaced by `invertList`.
                    List<Payment> processingList = new List<Payment>(paymentForProsessing.Where(w => !w.PaymentType.In(PaymentType.FreeValueVoucher, PaymentType.TicketVoucher)));
                    // Copies each stored voucher payment whose voucher id appears in none of the
                    // sent payments. A missing identifier or voucher id gets a new Guid, missing
                    // VAT identification falls back to the tax-free VAT, and missing percent or
                    // tax becomes 0.
                    List<Payment> invertList = (documents.SelectMany(s => s.Payments)
                        .Where(w => w.PaymentType.HasValue && w.PaymentType.Value.In(PaymentType.TicketVoucher, PaymentType.FreeValueVoucher)).Where(w => payments.All(a => a.VoucherId != w.GetVoucherId()))
                        .Select(s => new Payment()
                        {
                            PaymentType =
                                s.PaymentType.Value,
                            Amount = s.Amount,
                            UniqueReadablePaymentIdentifier =
                                s.UniqueReadablePaymentIdentifier ?? Guid.NewGuid().ToString(),
                            Caption = s.Caption,
                            CurrencyIsoCode = s.CurrencyIsoCode,
                            ForeignAmount = s.ForeignAmount,
                            ForeignAmountExchangeRate = s.ForeignAmountExchangeRate,
                            VoucherId = !string.IsNullOrEmpty(s.GetVoucherId()) ? s.GetVoucherId() : Guid.NewGuid().ToString(),
                            VatIdentification = s.VatIdentification ?? GetTaxFreeVat()?.VatIdentification,
                            VatPercent = s.VatPercent ?? 0,
                            TaxValue = s.TaxValue ?? 0,
                        })).ToList();
                    processingList.AddRange(invertList);
                    // `Invert` is applied to the whole combined list, not only to the voucher
                    // copies. Example: stored vouchers A and B and counted payments with only A: B
                    // is copied, then inverted together with the non-voucher payments.
                    paymentForProsessing = processingList.Select(s => s.Invert()).ToList();
                }
            }
            else
            {
                // Without a stock amount, the payments are booked exactly as given, with no
                // voucher rebuilding.
                paymentForProsessing = payments;
            }

            var response = _ClosingBookPayOut(user, Fiscalisation.Model.BusinessTransactionType.CashWithdrawal,
                "Cash lift", paymentForProsessing, "", documentNumber, documentGuid, documentId, applicationVersion);

            // A null response is returned unchanged, without timing.
            if (response != null)
            {
                response.RequestTime = requestTime;
                response.RequestCompletionTime = DateTime.Now;
            }

            return response;
        }

        public DateTimeOffset? GetLastClosingDateTime()
        {
            return FiscalStorageProvider.DocumentStorageProvider.GetLastClosingDateTime();
        }

        public Document GetLastClosingDocument()
        {
            return FiscalStorageProvider.DocumentStorageProvider.GetLastClosingDocument();
        }

        /// <summary>
        /// Returns true when a closing is due. `lastClosingDateInterval` receives the deadline that
        /// was checked, or null when none applies.
        /// </summary>
        public bool GetClosingNecessary(out DateTimeOffset? lastClosingDateInterval, DateTimeOffset? checkTime = null)
        {
            // `DateTime.Now` converts implicitly to a DateTimeOffset carrying the local offset.
            if (!checkTime.HasValue) checkTime = DateTime.Now;

            var countrySettings = GetFiscalCountryProperties();

            lastClosingDateInterval = null;

            // The implementation-specific check takes precedence. Any non-null answer is returned
            // together with the out value that check produced.
            bool? methodCheck = ModulImplementation.GetClosingNecessary(out lastClosingDateInterval, checkTime);   
            if (methodCheck.HasValue)
                return methodCheck.Value;

            // A maximum interval of 0 or less turns the time-based rule off, so the result is
            // false.
            if (countrySettings.MaximumHourIntervalForClosing > 0)
            {
                lastClosingDateInterval = GetLastClosingDateTime();
                // With no earlier closing, the method returns false and the out value stays null.
                if (lastClosingDateInterval.HasValue)
                    lastClosingDateInterval = lastClosingDateInterval.Value.AddHours(countrySettings.MaximumHourIntervalForClosing);
                else return false;

                // Example: last closing 08:00 with a 24 hour interval gives a deadline of 08:00
                // the next day. A check at 09:00 that day returns true; a check at 07:00 returns
                // false, and the deadline is still reported.
                if (checkTime.Value > lastClosingDateInterval)
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns null when no fiscal module is set.
        /// </summary>
        public Vat GetTaxFreeVat()
        {
            return _fiscalModule?.CountryProperties.TaxFreeVat;
        }

        public IReadOnlyList<string> GetDocumentMandatoryFields(Type t)
        {
            return _fiscalModule?.GetDocumentMandatoryFields(t);
        }

        public int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2)
        {
            return _fiscalModule?.GetVatIdentification(vatPercent, requestDate, vatPercent2);
        }

        /// <summary>
        /// Matches the name case-insensitively by upper-casing it. An unknown name throws
        /// NotImplementedException instead of returning null.
        /// </summary>
        public IReadOnlyList<string> GetDocumentMandatoryFields(string typeName)
        {
            switch (typeName.ToUpper())
            {
                case "DOCUMENT":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(Document));
                case "DOCUMENTPOSITIONITEM":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentPositionItem));
                case "DOCUMENTPOSITIONBOOKING":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentPositionBooking));
                case "DOCUMENTPOSITIONTEXT":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentPositionText));
                case "DOCUMENTPAYMENT":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentPayment));
                case "DOCUMENTREFERENCE":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentReference));
                case "DOCUMENTPOSITIONREFERENCE":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(DocumentPositionReference));
                case "DISCOUNT":
                    return _fiscalModule?.GetDocumentMandatoryFields(typeof(Discount));
                default:
                    throw new NotImplementedException("Given typename is not implemented.");
            }
        }

        public void SendPushConfigurationFinished(string errorMessage = null)
        {
            // A null, empty or whitespace-only message counts as success.
            bool hasError = !string.IsNullOrWhiteSpace(errorMessage);
            string logMessage = "Configuration pushed to client successfully.";
            if (hasError)
                logMessage = "Configuration pushed to client with error: " + errorMessage;

            // Logged with Warning level on error and Information otherwise. `Version.Parse` throws
            // if the client's UsedVersion is not a valid version string.
            FiscalStorageProvider.MonitoringClient.SaveLogEvent(new LogEventParameter()
            {
                ApiKey = _cloudApiKey,
                ApiSecret = _cloudApiSecret,
                CreatedByUser = _cloudApiKey,
                License = GetDefaultStorageLicense(),
                LogGroup = LogGroups.Configuration,
                LogLevel = hasError ? LogLevels.Warning : LogLevels.Information,
                LogMessage = logMessage,
                LogType = LogTypes.ConfigurationPush,
                Terminalid = UniqueClientId,
                TriggerSource = TriggerSources.Client,
                Version = Version.Parse(Client.UsedVersion)
            });

            // The implementation is told only after a push without an error.
            if (!hasError)
                ModulImplementation.ReportAfterConfigurationPush();
        }

        public static string GetStaticStandardLocalStorePath()
        {
            // On Android the per-user application data folder is used; on every other platform the
            // machine-wide common folder is used.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("ANDROID")))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorleZo", "Fiscal Webservice");
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "NorleZo", "Fiscal Webservice");
        }

        /// <summary>
        /// Local client data storage path 
        /// </summary>
        public static string GetStaticStandardLocalClientDataPath(Guid uniqueClientId)
        {
            // Each client gets its own subfolder under the standard store path, named by its Guid
            // in the default hyphenated format.
            return Path.Combine(GetStaticStandardLocalStorePath(), uniqueClientId.ToString());
        }

        public void Dispose()
        {
            // Storage providers are disposed first, and only those that implement IDisposable.
            foreach (IStorageProvider storageProvider in _storageProviders)
                if (storageProvider is IDisposable disposable)
                    disposable.Dispose();
            
            if (_fiscalModule != null)
            {
                // The handler is detached before the module is disposed, so its cloud service no
                // longer calls back into this instance.
                if (_fiscalModule.CloudService != null)
                    _fiscalModule.CloudService.AuthenticationFailure -= CloudServiceOnAuthenticationFailure;
            }

            _fiscalModule?.Dispose();
        }

        private Document GetLastDocument(bool onlyActual = true)
        {
            return FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(onlyActual);
        }

        /// <summary>
        /// Preconditions are checked in this order: local environment, cloud connection possible,
        /// no queued cloud messages, no open documents. Then the server must allow the resend.
        /// </summary>
        public List<FileDto> GetFilesToUploadToCloud()
        {
            if (FiscalModuleEnvironment != FiscalModuleEnvironment.Local)
                throw new NotSupportedException("Its only possible for local service to upload files to cloud");
            if (!FiscalClientStatus.CloudConnectionPossible)
                throw new ValidationException("Client isn't connected with cloud call cloudConnect first!");

            if (FiscalClientStatus.CloudMessagesQueued > 0)
                throw new ValidationException("Function can't be processed because Queued Messages exists!");

            // Any current document means a closing is still pending, so resending is refused.
            var document = GetLastDocument();
            if (document != null)
                throw new ValidationException("Function can't be processed because Closing is required!");

            var connector = new CloudConnector(_logger, nameof(TrustedFiscalModule), _fiscalModule.CloudService?.ProxyConfiguration);
            connector.Authenticate(_cloudApiKey, _cloudApiSecret);
            var clientResource = "implementation/" + Client.UniqueClientId + "/";
            // Server-side permission check; a false answer raises SecurityException before any
            // file lists are built.
            var allowedToResend = connector.Get<bool>(clientResource + "isAllowedToResendDataToCloud");
            if (!allowedToResend)
                throw new SecurityException("Client isn't allowed to resend data to cloud!");

            // Combines the module's end-of-day files with the document end-of-day files from local
            // storage.
            List<FileDto> localFileList = _fiscalModule.GetAllEndOfDayFileList();
            localFileList.AddRange(_GetAllDoucmentEndOfDayFiles());

            var cloudFileList = connector.Get<List<FileDto>>(clientResource + "allCloudEndOfDayFileNames");

            // Returns the local files whose entries are not in the cloud list. The comparison
            // relies on FileDto equality.
            return localFileList.Except(cloudFileList).ToList();
        }

        public void UploadMissingFilesToCloud()
        {
            // Only the local document storage can supply and upload document end-of-day files.
            if (!(FiscalStorageProvider.DocumentStorageProvider is LocalDocumentStorageProvider localDocumentStorageProvider))
                throw new NotSupportedException("Its only implemented for local storage provider");

            List<FileDto> needsToBeUploaded = GetFilesToUploadToCloud();
            // Document end-of-day files are uploaded one at a time through the local provider. All
            // other file types go to the module in one batch below.
            foreach (FileDto doc in needsToBeUploaded.Where(t => t.FileType == RfFileType.EndOfDayDocument))
                localDocumentStorageProvider.UploadDocumentEndOfDayFile(_fiscalModule, Client, doc.FileName,
                    _cloudApiKey, _cloudApiSecret);

            _fiscalModule.UploadEodFilesToCloud(needsToBeUploaded.Where(t => t.FileType != RfFileType.EndOfDayDocument));
        }

        private List<FileDto> _GetAllDoucmentEndOfDayFiles()
        {
            if (!(FiscalStorageProvider.DocumentStorageProvider is LocalDocumentStorageProvider localDocumentStorageProvider))
                throw new NotSupportedException("Its only implemented for local storage provider");

            // Only file names are kept, with directories stripped, so they can be compared with
            // the cloud's file name list.
            return localDocumentStorageProvider.GetAllEodDocumentNames().Select(d => new FileDto(RfFileType.EndOfDayDocument, Path.GetFileName(d))).ToList();
        }

        public double StatusReportIntervalInMinutes { get; private set; }

        /// <summary>
        /// Returns false when the client is not initialized or no status data exists. Returns true
        /// only after the data is passed to the reporter.
        /// </summary>
        public bool ReportClientStatus()
        {
            if (Client.FiscalClientState != FiscalClientState.Initialized)
                return false;

            ClientStatusData internalData = _fiscalModule.GetClientStatus();

            if (internalData == null)
                return false;

            _clientStatusReporter.ReportStatus(Client, internalData);
            return true;
        }

        /// <summary>
        /// Soft version upgrade, allow to migrate data after a client upgrade
        /// </summary>
        internal void VersionUpgrade(Version oldVersion, Version newVersion)
        {
            // Only with cloud archiving on, the new version and upgrade time are queued as a
            // buffered PUT to the cloud.
            if (_fiscalModule.CloudArchive)
            {
                _fiscalModule.CallBufferedCloudFunction(new CloudFunctionCall
                {
                    FunctionRelativeUrl = $"information/{Client.UniqueClientId}/version",
                    Body = null,
                    Method = RestSharp.Method.PUT,
                    Parameters = new List<CloudFunctionCallParameter>
                    {
                        new CloudFunctionCallParameter("clientVersion", newVersion.ToString()),
                        new CloudFunctionCallParameter("upgradeTime",
                            new ValueEntity(typeof(DateTimeOffset), DateTimeOffset.Now))
                    }
                });
            }

            if (Client.InitializationDate == null && oldVersion > new Version(1, 0, 0, 0) 
                                                   && oldVersion < _autoMigrateInitializationDateBeforeVersion && oldVersion < newVersion 
                                                   && _fiscalModule.FiscalClientStatus.State == FiscalClientState.Initialized)
            {
                DateTimeOffset? serverDate = null;
                try
                {
                    // A server failure is logged and not rethrown, so the upgrade continues with
                    // the local time as fallback.
                    serverDate = GetServerInitializationDate();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "error while loading initialization date from server.");
                }
                // Uses the server date when available and otherwise the current time. The third
                // argument is true exactly when that fallback was used.
                DoSetInitializationDate(serverDate ?? DateTimeOffset.Now, true, serverDate == null);
            }

            // The general upgrade entry is written in every state, under the AUTO user.
            AddAuditLog(LogEntryType.ModuleIsSuccessfullyUpgraded, DateTime.Now, true, out _, $"AUTO: Fiscal middleware update from version {oldVersion} to {newVersion}.", null, new User("AUTO", "AUTO", null, null, null), null, "");

            if (FiscalClientStatus.State == FiscalClientState.Initialized)
            {
                // The same major version counts as a minor update, for example 2.3 to 2.5. A
                // different major counts as a major update, for example 2.5 to 3.0.
                if (newVersion.Major == oldVersion.Major)
                    AddAuditLog(LogEntryType.ModulMinorVersionUpdged, DateTime.Now, true, out _, $"AUTO: Fiscal middleware update from version {oldVersion} to {newVersion} (minor version update).", null, new User("AUTO", "AUTO", null, null, null), null, "");
                else AddAuditLog(LogEntryType.ModulMajorVersionUpdged, DateTime.Now, true, out _, $"AUTO: Fiscal middleware update from version {oldVersion} to {newVersion} (major version update).", null, new User("AUTO", "AUTO", null, null, null), null, "");
            }
        }

        internal string GetDefaultStorageLicense()
        {
            // Returns the first access license whose text starts with "CloudArchive", or null when
            // the list is null or has no match.
            var clientLicenses = ClientLicensing.GetClientLicenseAccessLicenses(Client.UniqueClientId, Client.LicenseConsumerId, FiscalClient.LicenseKey);
            return clientLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));
        }
    }
}
