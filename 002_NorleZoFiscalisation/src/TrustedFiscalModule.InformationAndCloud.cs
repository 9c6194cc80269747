/*
 * Handles the module's information queries and its cloud work: reading values from the module
 * implementation, counting VAT rate changes, writing audit entries for version updates, and
 * uploading receipts and support packages. CloudConnect authenticates with the cloud, may fetch
 * and persist an IoT access key, and registers push listeners that later call PushConfiguration.
 * The fields _cloudApiKey, _cloudApiSecret and _cloudCanConnect are set by CloudConnect and
 * UpdateLicense. UploadSupportPackage and ActivateGlobalShortId read those fields, so one of those
 * two methods must have succeeded first. ClosingGetActualStock totals the payments of the current
 * documents.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared.Common.Licensing;
using NorleZo.Cloud.Shared.Model.Monitoring;
using NorleZo.Common;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Licensing;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Receipts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace NorleZo.Fiscalisation
{
    public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
    {
        #region -- Methods --

        /// <summary>
        /// Passes the entry straight to the module implementation and returns its list of
        /// validation errors.
        /// </summary>
        public List<ValidationError> ValidateAuditLog(AuditLogEntry auditLogEntry)
        {
            return ModulImplementation.ValidateAuditLog(auditLogEntry);
        }

        /// <summary>
        /// Throws InvalidOperationException instead of returning null when no implementation is
        /// set, unlike GetFiscalCountryProperties.
        /// </summary>
        public string GetUniqueCashRegisterId()
        {
            if (ModulImplementation != null)
            {
                return ModulImplementation.GetUniqueCashRegisterId();
            }
            else
            {
                throw new InvalidOperationException("Fiscal module implementation is null.");
            }
        }

        /// <summary>
        /// Returns null when the implementation is missing, so callers must handle a null result.
        /// </summary>
        public IFiscalCountryProperties GetFiscalCountryProperties()
        {
            return ModulImplementation?.CountryProperties;
        }

        /// <summary>
        /// Returns true only when a different version was recorded. It returns false when the cash
        /// register has no software data or the version is unchanged, and it throws on a null or
        /// empty version.
        /// </summary>
        public bool UpdateVersion(string newVersion)
        {
            if (string.IsNullOrEmpty(newVersion))
            {
                throw new ArgumentNullException(nameof(newVersion));
            }

            if (Client.CashRegister?.Software == null)
            {
                return false;
            }

            if (Client.CashRegister.Software.Version == newVersion)
            {
                return false;
            }

            var oldVersion = Client.CashRegister.Software.Version;

            _logger.LogInformation($"Update version was triggered, old version: {oldVersion}, new version: {newVersion}.");

            // Audit entries written here are attributed to a synthetic "AUTO" user.
            var user = new User("AUTO", "AUTO", null, null, null);

            // Major versus minor is decided by the text before the first dot. Going from "3.2.1"
            // to "3.4.0" compares "3" with "3" and logs ApplicationUpdateMinor. Going from "3.9"
            // to "4.0" logs ApplicationUpdate. When either version has no dot, or the old one is
            // empty, the update is logged as a major one.
            if (newVersion.Contains(".") && !string.IsNullOrEmpty(oldVersion) && oldVersion.Contains("."))
            {
                var newVersionNumber = newVersion.SubstringChecked(0, newVersion.IndexOf('.'));
                var oldVersionNumber = oldVersion.SubstringChecked(0, oldVersion.IndexOf('.'));

                if (newVersionNumber != oldVersionNumber)
                {
                    AddAuditLog(new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.ApplicationUpdate, "AUTO: Application update to version: " + newVersion + ".", null, user, null, ""), true, out _);
                }
                else
                {
                    AddAuditLog(new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.ApplicationUpdateMinor, "AUTO: Application minor update to version: " + newVersion + ".", null, user, null, ""), true, out _);
                }
            }
            else
            {
                AddAuditLog(new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.ApplicationUpdate, "AUTO: Application update to version: " + newVersion + ".", null, user, null, ""), true, out _);
            }

            // The new version is persisted through the delegate only after the audit entry has
            // been written.
            _updateVersion(newVersion);

            return true;
        }

        /// <summary>
        /// Counts change timestamps that are not before the initialization date and not after
        /// maxDate. With initializationAsChange, the first timestamp that passes the maxDate check
        /// is counted even if it lies before initialization. For changes at t1 &lt; init &lt; t2
        /// &lt; t3, false gives 2 and true gives 3.
        /// </summary>
        public int CountVatRateChanges(DateTimeOffset? maxDate = null, bool initializationAsChange = false)
        {
            // Without an initialization date the current instant is used, so only changes from now
            // on pass the date check.
            var initializationDate = Client.InitializationDate ?? DateTimeOffset.Now;
            var changes = 0;
            var firstChange = initializationAsChange;
            foreach (var changedAt in _GetVatRateChangeDateTimes())
            {
                if (!firstChange && changedAt < initializationDate)
                {
                    continue;
                }

                if (maxDate.HasValue && changedAt > maxDate.Value)
                {
                    continue;
                }

                changes++;
                firstChange = false;
            }
            return changes;
        }

        /// <summary>
        /// Keeps the last qualifying timestamp in enumeration order, within the range from the
        /// initialization date to maxDate.
        /// </summary>
        public DateTimeOffset? GetLastVatRateChangeAt(DateTimeOffset? maxDate = null, bool initializationAsChange = false)
        {
            var initializationDate = Client.InitializationDate ?? DateTimeOffset.Now;
            DateTimeOffset? lastChange = null;
            foreach (var changedAt in _GetVatRateChangeDateTimes())
            {
                if (changedAt < initializationDate)
                {
                    continue;
                }

                if (maxDate.HasValue && changedAt > maxDate.Value)
                {
                    continue;
                }

                lastChange = changedAt;
            }

            if (!initializationAsChange)
            {
                return lastChange;
            }

            // With initializationAsChange, falls back to the initialization date, or to now, when
            // no change qualifies.
            return lastChange ?? initializationDate;
        }

        public bool CloudConnect(string cloudApiKey, string cloudApiSecret, Action<CloudConnector> callMethod = null)
        {
            // Both credentials must be non-empty; otherwise an ArgumentNullException is thrown
            // before any network call.
            if (!string.IsNullOrEmpty(cloudApiKey) == false)
            {
                throw new System.ArgumentNullException("cloudApiKey");
            }

            if (!string.IsNullOrEmpty(cloudApiSecret) == false)
            {
                throw new System.ArgumentNullException("cloudApiSecret");
            }

            _timeChecker.CheckTime();

            var IoTAccess = ClientLicensing.GetClientLicenseAccessLicenses(Client.UniqueClientId, Client.LicenseConsumerId, Client.LicenseKey);

            // Null when there is no access list or no entry starting with "CloudArchive"; a null
            // name disables the IoT key fetch below.
            string CloudArchiveName = IoTAccess != null ? IoTAccess.FirstOrDefault(w => w.StartsWith("CloudArchive")) : null;

            // Skips the round trip only for the same stored credentials with no callback, and only
            // when no IoT key fetch is needed. In that case _cloudCanConnect keeps the value from
            // the earlier call.
            if (string.Equals(cloudApiKey, _cloudApiKey) && string.Equals(cloudApiSecret, _cloudApiSecret) && callMethod == null
                && (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Test || string.IsNullOrEmpty(CloudArchiveName) || !string.IsNullOrEmpty(FiscalClient.IotAccessKey)))
            {
                //nothing has been changed
            }
            else
            {
                try
                {
                    var cloudConnector = new CloudConnector(_logger, "TrustedFiscalModule", _fiscalModule.CloudService?.ProxyConfiguration);
                    cloudConnector.Authenticate(cloudApiKey, cloudApiSecret);
                    if (callMethod != null)
                    {
                        // A callback replaces the default HEAD probe on the terminal resource.
                        // UpdateLicense uses this to request its token, and a non-null callback
                        // always forces this branch.
                        callMethod.Invoke(cloudConnector);
                    }
                    else
                    {
                        cloudConnector.Head<bool>($"masterdata/terminals/{Client.UniqueClientId}");
                    }

                    // The IoT key is fetched only outside Test, with a CloudArchive license, and
                    // while no key is stored yet.
                    if (!string.IsNullOrEmpty(CloudArchiveName)
                        && FiscalStorageProvider.FiscalModuleEnvironment != FiscalModuleEnvironment.Test
                        && string.IsNullOrEmpty(FiscalClient.IotAccessKey))
                    {
                        var IoTModel = cloudConnector.Get<Cloud.IoTModel>("masterdata/terminals/" + Client.UniqueClientId.ToString() + "/iotAccess");
                        if (IoTModel != null)
                        {
                            StatusReportIntervalInMinutes = IoTModel.StatusReportMinimumIntervalInMinutes;
                        }
                        var IoTAccessKey = IoTModel?.AccessKey;
                        // Stores and persists the key only when the cloud returned a non-empty key
                        // that differs from the current one.
                        if (!string.IsNullOrEmpty(IoTAccessKey) && IoTAccessKey != FiscalClient.IotAccessKey)
                        {
                            FiscalClient.IotAccessKey = IoTAccessKey;
                            _updateIotAccessKey.Invoke(IoTAccessKey);
                        }
                    }

                    // Credentials are stored and the module is marked connectable only after every
                    // call above has succeeded.
                    cloudConnector.SignOut();
                    _cloudApiKey = cloudApiKey;
                    _cloudApiSecret = cloudApiSecret;
                    _cloudCanConnect = true;
                    _fiscalModule.SetCloudCredentials(cloudApiKey, cloudApiSecret);
                }
                catch (SecurityException ex)
                {
                    // Rejected credentials clear the stored ones, so a later call with the same
                    // values cannot take the no-change shortcut; the exception is rethrown.
                    _logger.LogError(ex, "Cannot authenticate to norlezo cloud with given credentials.");
                    _cloudCanConnect = false;
                    _cloudApiKey = string.Empty;
                    _cloudApiSecret = string.Empty;
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure returns false and leaves the stored credentials and
                    // _cloudCanConnect as they were.
                    _logger.LogError(ex, "Cannot connect to cloud");
                    return false;
                }
            }

            // Listeners are registered whenever a key exists outside Test and the client has not
            // moved to the cloud. This also happens on the no-change path.
            if (!string.IsNullOrEmpty(FiscalClient.IotAccessKey)
                && FiscalStorageProvider.FiscalModuleEnvironment != FiscalModuleEnvironment.Test
                && !FiscalClient.MovedToCloud)
            {
                Action<string, string, CommandExecutionParameter> onReceived = null;
                onReceived = (deviceId, nextMessageId, commandExecutionParameter) =>
                {
                    // The handler reads the stored credentials when a message arrives, not the
                    // values passed to this call.
                    PushConfiguration(_cloudApiKey, _cloudApiSecret, commandExecutionParameter);
                };
                _fiscalModule.IotService.AddPushConfigurationClientListener(Client.UniqueClientId, FiscalClient.IotAccessKey, cloudApiKey, cloudApiSecret, onReceived);

                // Only the Italian module prints the cloud's printer images (checked by country, so the
                // core builds without the country modules).
                var trustedFiscalModuleItaly = _fiscalModule.CountryProperties.FiscalCountry == FiscalCountry.Italy ? _fiscalModule : null;
                if (trustedFiscalModuleItaly != null)
                {
                    Action<string, int> onImageUpdated = null;
                    onImageUpdated = (directory, imgIndex) =>
                    {
                        // Forwards the directory and image index reported by the IoT service to
                        // the module's printer upload.
                        trustedFiscalModuleItaly.UploadPrinterGraphics(directory, imgIndex);
                    };
                    _fiscalModule.IotService.AddImageUpdatedClientListener(Client.UniqueClientId, FiscalClient.IotAccessKey, cloudApiKey, cloudApiSecret, onImageUpdated);

                }
            }

            // Runs after listener setup even when the connection attempt failed.
            _fiscalModule?.CloudConnectFiscalModuleImplementation();

            // On the no-change path this reflects the outcome of an earlier call.
            return _cloudCanConnect;
        }

        public void PushConfiguration(string cloudApiKey, string cloudApiSecret, CommandExecutionParameter commandExecutionParameter)
        {
            // The event is logged to monitoring before the configuration is applied. Version.Parse
            // throws when UsedVersion is not a dotted version string, and then the configuration
            // is not applied.
            FiscalStorageProvider.MonitoringClient.SaveLogEvent(new LogEventParameter()
            {
                ApiKey = cloudApiKey,
                ApiSecret = cloudApiSecret,
                CreatedByUser = cloudApiKey,
                License = GetDefaultStorageLicense(),
                LogGroup = LogGroups.Event,
                LogLevel = LogLevels.Information,
                LogMessage = "Command to update configuration received",
                LogType = LogTypes.ConfigurationUpdate,
                Terminalid = UniqueClientId,
                TriggerSource = TriggerSources.Backend,
                Version = Version.Parse(Client.UsedVersion)
            });

            _updateMyConfiguration(
                Client.UniqueClientId,
                cloudApiKey,
                cloudApiSecret,
                commandExecutionParameter);
        }

        /// <summary>
        /// Requires a non-Test environment, stored credentials from an earlier connect, and a
        /// SupportPackage access license; each missing condition raises a different exception.
        /// </summary>
        public void UploadSupportPackage(string logFilePath = "")
        {
            if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Test)
            {
                throw new NotSupportedException("Upload support package only supported in local installed environment.");
            }

            if (!string.IsNullOrEmpty(_cloudApiKey) && !string.IsNullOrEmpty(_cloudApiSecret))
            {
                if (Client.HasAccessLicense("SupportPackage"))
                {
                    try
                    {
                        // Writes the client as JSON into the storage folder before the file list
                        // is built. The finally block deletes that file again after success or
                        // failure.
                        FileOperation.WriteAllTextWithoutBuffering(
                            Path.Combine(GetClientStoragePath(), "fiscalClientConfiguration.config.json"),
                            JsonConvert.SerializeObject(Client));

                        var documents = _GenerateSupportPackageFileList(UniqueClientId, logFilePath);
                        if (documents?.Count > 0)
                        {
                            var cloudClient = new CloudClient(_logger, GetClientStoragePath(), _fiscalModule.CloudService.ProxyConfiguration);
                            // The archive is named from the local time in yyyyMMddHHmmss format,
                            // for example 14 digits followed by ".zip".
                            using (var stream = cloudClient.GetDataUploadStream(_cloudApiKey, _cloudApiSecret, UniqueClientId, "SupportPackage", "SupportPackage", $"{DateTime.Now.ToString("yyyyMMddHHmmss")}.zip"))
                            {
                                ZipFileExtended.WriteFilesToZipStream(stream, documents, _logger);
                                stream.Close();
                            }
                        }
                        else
                        {
                            _logger.LogInformation("Nothing to upload");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Cannot upload support package.");
                        throw;
                    }
                    finally
                    {
                        try
                        {
                            // Errors while deleting the temporary file are swallowed, so they
                            // cannot replace the upload result or the rethrown exception.
                            if (File.Exists(Path.Combine(GetClientStoragePath(), "fiscalClientConfiguration.config.json")))
                            {
                                File.Delete(Path.Combine(GetClientStoragePath(), "fiscalClientConfiguration.config.json"));
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    throw new LicenseException("No license for upload support package found.");
                }
            }
            else
            {
                throw new InvalidOperationException("You have to call CloudConnect first or you have not supplied cloudApiKey/cloudApiSecret.");
            }
        }

        /// <summary>
        /// Returns an empty string for missing credentials or a missing client, so callers cannot
        /// tell these cases apart from a failed refresh.
        /// </summary>
        public string UpdateLicense(string cloudapiKey, string cloudapiSecret, bool forceUpdate = false)
        {

            if (string.IsNullOrEmpty(cloudapiKey))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(cloudapiSecret))
            {
                return string.Empty;
            }

            if (Client == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(Client.LicenseKey) && !forceUpdate)
            {
                try
                {
                    var claim = ClientLicensing.GetClientLicenseClaim(Client.UniqueClientId, Client.LicenseConsumerId, Client.LicenseKey);
                    // A license still valid for more than five days skips the cloud call. The
                    // credentials are stored and the module is marked connectable without
                    // contacting the cloud.
                    if (claim.LicenseValidity > DateTimeOffset.Now.AddDays(5))
                    {
                        _cloudApiKey = cloudapiKey;
                        _cloudApiSecret = cloudapiSecret;
                        _cloudCanConnect = true;
                        return string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    // A token that cannot be read is logged and falls through to a fresh request.
                    _logger.LogError(ex, "Error reading license token.");
                }
            }


            // Passing a callback makes CloudConnect always contact the cloud and store the
            // returned token in Client.LicenseKey.
            var result = CloudConnect(cloudapiKey, cloudapiSecret, (cloudConnector) =>
            {
                Client.LicenseKey = cloudConnector.Get<string>("licensing/token/" + Client.UniqueClientId.ToString() + "?clientVersion=" + FiscalClientStatus.FiscalSoftwareVersion);
            });

            // Credentials are stored even when the connect returned false; _cloudCanConnect
            // mirrors the result.
            _cloudApiKey = cloudapiKey;
            _cloudApiSecret = cloudapiSecret;
            _cloudCanConnect = result;
            return result ? Client.LicenseKey : string.Empty;
        }

        /// <summary>
        /// Rejects a null stream and an empty GUID, then builds the receipt metadata from the
        /// stored document before delegating to the metadata overload.
        /// </summary>
        public string UploadDigitalReceipt(Stream file, Guid documentGuid)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (documentGuid == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(documentGuid));
            }

            var document = FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, -1);
            if (document == null)
            {
                throw new KeyNotFoundException($"Document with guid '{documentGuid}' not found.");
            }

            var receiptMetaData = _fiscalModule.MapDocumentToReceiptMetaData(document, documentGuid);

            return UploadDigitalReceipt(file, receiptMetaData);
        }

        public string UploadDigitalReceipt(Stream file, ReceiptMetaData receiptMetaData)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            // The limit is 153,600 bytes, which is 150 × 1024.
            if (file.Length > 153_600) //150 kb
            {
                throw new InvalidDataException("File size greater than 100k.");
            }
            if (receiptMetaData == null)
            {
                // Missing metadata is replaced by one that sets only BookDate to now.
                receiptMetaData = new ReceiptMetaData
                {
                    BookDate = DateTimeOffset.Now,
                };
            }

            if (!Client.HasAccessLicense("DigitalReceiptStore"))
            {
                throw new LicenseException("No license for digital receipt found (LICENSE: 'DigitalReceipt'.");
            }

            var cloudReceiptMetaData = _fiscalModule.MapReceiptMetaDataToCloudReceiptMetaData(receiptMetaData);

            var urlFormat = NorleZo.Cloud.AzureBlob.Common.Constants.DIGITALRECEIPT_DOWNLOADURLFORMAT;
            // A configured CloudBaseUrl replaces the default and is used as the format string, so
            // the receipt id appears only where it contains a {0} placeholder.
            if (!string.IsNullOrEmpty(Client.DigitalReceipt?.OfflineConfiguration?.CloudBaseUrl))
            {
                urlFormat = Client.DigitalReceipt.OfflineConfiguration.CloudBaseUrl;
            }

            _fiscalModule.UploadDigitalReceipt(cloudReceiptMetaData, file);
            // The public id is the base64url form of the license consumer GUID's bytes, a dot, and
            // the receipt id assigned by the mapping.
            var generatedReceiptId = Base64UrlEncode.ToBase64UrlString(Client.LicenseConsumerId.ToByteArray()) + "." + cloudReceiptMetaData.ReceiptId;                        
            return string.Format(urlFormat, generatedReceiptId);
        }


        public string ActivateGlobalShortId()
        {
            // Runs on both paths, so every call re-initializes the unique receipt id and reports
            // it to the cloud.
            void InitReceiptId()
            {
                //By definition the uniqueReceiptId-cloudValue should be initialized directly after the globalShortId has been requested the first time. 
                FiscalStorageProvider.UniqueReceiptIdProvider.InitializeReceiptId(out var initialReceiptId);
                _UpdateUniqueReceiptIdAtCloud(initialReceiptId);
            }

            // A stored short id is returned without requesting a new one from the cloud.
            if (!string.IsNullOrEmpty(FiscalClient.GlobalShortId))
            {
                InitReceiptId();
                return FiscalClient.GlobalShortId;
            }

            // Authenticates with the credentials stored by CloudConnect or UpdateLicense, so one
            // of them must have run first.
            using (var cloudConnector = new CloudConnector(_logger, _logSource, ModulImplementation?.CloudService?.ProxyConfiguration))
            {
                cloudConnector.Authenticate(_cloudApiKey, _cloudApiSecret);

                
                
                string globalShortId = cloudConnector.Post<string>($"masterdata/terminals/{FiscalClient.UniqueClientId}/globalShortId",null);

                if (string.IsNullOrEmpty(globalShortId))
                {
                    throw new InvalidOperationException("Cloud returns not global terminal short id.");                    
                }

                // The id is kept in memory and persisted before the receipt id is initialized.
                FiscalClient.GlobalShortId = globalShortId;
                _updateGlobalShortId(globalShortId);

                InitReceiptId();
                return globalShortId;
            }
        }

        /// <summary>
        /// Totals the payments of current documents, skipping training documents and StartCash or
        /// EndCash documents. Payments are grouped by identifier, currency and payment type. For
        /// example, EUR cash payments of 10 and 5 with the same identifier give one entry of 15.
        /// </summary>
        public List<Payment> ClosingGetActualStock()
        {
            var docs = FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments();
            return docs
                .Where(w => w.IsTraining == false
                            && w.DocumentType != DocumentType.StartCash
                            && w.DocumentType != DocumentType.EndCash).SelectMany(s => s.Payments)
                            .GroupBy(g => new { g.UniqueReadablePaymentIdentifier, g.CurrencyIsoCode, g.PaymentType })
                .Select(u =>
                {

                    // A null payment type becomes the enum default, the caption is the
                    // alphabetically smallest in the group, and each result is marked IsCash
                    // false.
                    return new Payment
                    {
                        CurrencyIsoCode = u.Key.CurrencyIsoCode,
                        UniqueReadablePaymentIdentifier = u.Key.UniqueReadablePaymentIdentifier,
                        Amount = u.Sum(s => s.Amount),
                        ForeignAmount = u.Sum(s => s.ForeignAmount),
                        PaymentType = u.Key.PaymentType.GetValueOrDefault(),
                        Caption = u.Min(f => f.Caption),
                        IsCash = false,
                    };
                }).ToList();
        }

        #endregion
    }
}
