/*
 * Handles German fiscalisation on top of the shared trusted fiscal module base. CreateDocument
 * starts a TSE transaction, StoreDocument or CancelDocument finishes it,
 * ValidateDocumentImplementation checks the document, and TaxonomyGenerator writes the result to a
 * taxonomy store. When the TSE answers with the -99 number, the document is queued as a JSON file
 * under its TSE serial, and _processOfflineTseStorage re-signs the queue later in batches. Most
 * public entry points first call _CheckIfTseReplaceIsInProgress, which probes the _changeTseLock
 * monitor. _TryPerformAutomaticTseReplacement holds that monitor while it swaps the primary TSE
 * for a cloud-provisioned replacement, chosen by the state in _tseReplacementRequired. Tar exports
 * of TSE memory, cloud uploads of TSE details and configuration, and warning messages run as side
 * steps of storing and closing documents.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared.Common;
using NorleZo.Cloud.AzureBlob.Common;
using NorleZo.Cloud.AzureBlob.Model.Messages;
using NorleZo.Cloud.Shared.Model.Monitoring;
using NorleZo.Common;
using NorleZo.Common.Diagnostics;
using NorleZo.Common.IO;
using NorleZo.Common.Licensing;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;
using NorleZo.Fiscalisation.Storage;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text.RegularExpressions;
using RestSharp;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using Path = System.IO.Path;
using TransactionType = NorleZo.Fiscalisation.Implementation.Germany.Taxonomy.TransactionType;
using ReferenceType = NorleZo.Fiscalisation.Model.Document.ReferenceType;
using User = NorleZo.Fiscalisation.Model.User;

namespace NorleZo.Fiscalisation.Implementation.Germany;

/// <summary>
///     Provides all interfaces to handle fiscalisation for germany.
/// </summary>
public sealed class TrustedFiscalModuleGermany
    : TrustedFiscalModuleImplementationBase<ClientConfigurationGermany, GermanFiscalisationRequiredAttribute,
        GermanFiscalProperties>
{
    /// <summary>
    ///     Storage path relative to client storage path
    /// </summary>
    public const string OFFLINE_TSE_STORAGE_PATH = "offlineTseStorage";
    
    /// <summary>
    ///     Error source constant.
    /// </summary>
    private const string ValidationErrorSource = nameof(TrustedFiscalModuleGermany);

    /// <summary>
    ///     Default wait time for replacement
    /// </summary>
    private const int DEFAULT_REPLACEMENT_WAIT = 50;

    /// <summary>
    ///     Message shown when tse replacement is in progress
    /// </summary>
    private const string REPLACEMENT_PROGRESS_MESSAGE = "Tse replacement is in progress. Please wait until finished";

    /// <summary>
    ///     The tse device used to sign receipts.
    /// </summary>
    private TseBase _tse;
    /// <summary>
    ///     Interface for local taxonomy file store.
    /// </summary>
    private readonly ITaxonomyStoreBase _taxonomyFileStore;

    /// <summary>
    ///     Store to save taxonomy files to cloud for archiving and future nodelock processes.
    /// </summary>
    private readonly TaxonomyCloudStore _taxonomyCloudStore;

    /// <summary>
    /// Replacement urgency shared by the checks and by the replacement itself.
    /// CheckCertificateValidityForReplacement resets and recomputes it, _DetermineIfIsForceReplace
    /// raises it to PendingReplacement, and a finished replacement sets it back to None. It is
    /// volatile because document calls on different threads read and write it outside
    /// _changeTseLock.
    /// </summary>
    internal volatile TseReplacementState _tseReplacementRequired = TseReplacementState.None;

    /// <summary>
    ///     Generator for the taxonomy data.
    /// </summary>
    private readonly TaxonomyGenerator _taxonomyGenerator;

    /// <summary>
    ///     Lock object for replacement
    /// </summary>
    private readonly object _changeTseLock = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="TrustedFiscalModuleGermany"/> class.
    /// </summary>
    /// <param name="client">Client configuration containing debug client id and storage provider.</param>
    /// <param name="logger">Logger instance to report logging information.</param>
    /// <param name="storeConfiguration">Action to store new client configuration.</param>
    /// <param name="storageProvider">Access to configure storage provider.</param>
    /// <param name="cloudService">Access to configure cloud service.</param>
    /// <param name="cloudApiKey">Cloud api key.</param>
    /// <param name="cloudApiSecret">Cloud api secret.</param>
    /// <param name="iotService">Access to iot service.</param>
    public TrustedFiscalModuleGermany(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
        : base(client, logger, nameof(TrustedFiscalModuleGermany), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
        // Only a configured primary TSE is opened here; with none, _tse stays null and TseStatus
        // reports Disconnected. Passing true lets a deleted TSE of the Fiskaly driver be
        // re-provisioned while loading, which _ReProvisioningTestTse allows for test clients only.
        if (ClientConfiguration.PrimaryTse != null)
        {
            _LoadTse(ClientConfiguration.PrimaryTse, true);
            // False marks this as an ordinary start-up upload, so the serial is appended to
            // TseSerialStoredToCloud rather than replacing the list.
            _UploadTseDataAfterInitialisation(ClientConfiguration, false);
        }

        // Records whether the certificate or the serial had to be filled in. The configuration is
        // then stored, and pushed to the cloud by the StoreConfiguration override, at most once
        // for both.
        var configurationChanged = false;

        // setting Swissbit TSE hardware cert and serial to configuration, if not set.
        if (!string.IsNullOrEmpty(_tse?.TseCertificate) && string.IsNullOrEmpty(ClientConfiguration.UsedTseCertificate))
        {
            // Existing values are never overwritten here; only an empty certificate or serial in
            // the configuration is taken from the loaded device.
            ClientConfiguration.UsedTseCertificate = _tse.TseCertificate;
            configurationChanged = true;
        }

        if (!string.IsNullOrEmpty(_tse?.TseSerial) && string.IsNullOrEmpty(ClientConfiguration.UsedTseSerial))
        {
            ClientConfiguration.UsedTseSerial = _tse.TseSerial;
            configurationChanged = true;
        }

        if (configurationChanged)
        {
            StoreConfiguration(ClientConfiguration);
        }

        // The environment picks the taxonomy store. Locally it is a file store under the storage
        // base path plus an optional cloud archive copy. In the cloud it is a SQL-backed store,
        // which needs both the taxonomy storage server entry and a database connection string. Any
        // other environment stops construction.
        switch (storageProvider.FiscalModuleEnvironment)
        {
            case FiscalModuleEnvironment.Local:
            {
                // _taxonomyCloudStore is only created when cloud archiving is on and stays null
                // otherwise. Every later use either checks it for null or calls it through ?..
                if (CloudArchive)
                {
                    _taxonomyCloudStore = new TaxonomyCloudStore(logger, cloudApiKey, cloudApiSecret, new TaxonomyCloudStoreConfiguration(), cloudService);
                }   
                
                // nodelock interface to get needed taxonomy document via origin cashpoint closing information.
                _taxonomyFileStore = new TaxonomyFileStore(logger, new TaxonomyFileStoreConfiguration
                {
                    LocalStorePath = GetStorageBasePath()
                });

                break;
            }
            case FiscalModuleEnvironment.Cloud:
            {
                // Both checks throw before any store is assigned, so a misconfigured cloud client
                // gets no instance at all.
                if (storageProvider.CloudServers == null || !storageProvider.CloudServers.ContainsKey(CloudServerName.TaxonomyStorage.ToString()))
                {
                    throw new ArgumentNullException("Cloudserver for Permanent Storage not configured!");
                }

                if (string.IsNullOrEmpty(storageProvider.CloudDbConnectionString))
                {
                    throw new ArgumentNullException(nameof(FiscalDataStorageProvider.CloudDbConnectionString));
                }

                var cloudTaxonomyDataProvider = new SqlTaxonomyStoreDataProvider(logger, storageProvider.CloudDbConnectionString);
                _taxonomyFileStore = new CloudTaxonomyStore(logger, new TaxonomyCloudStoreConfiguration(), cloudTaxonomyDataProvider, storageProvider.CloudServers[CloudServerName.TaxonomyStorage.ToString()]);
                break;
            }
            default:
            {
                throw new NotImplementedException("Only local/cloud environment implemented.");
            }
        }

        // The generator is created after the stores because it reads and writes documents and
        // closings through them.
        _taxonomyGenerator = new TaxonomyGenerator(logger, Client, _taxonomyFileStore, _taxonomyCloudStore);

        // Runs last because a replacement exports the old TSE tar through _taxonomyFileStore,
        // which is assigned only in the switch above. The result is ignored here. A failed attempt
        // leaves _tseReplacementRequired set, so the next document or closing tries again.
        _TryPerformAutomaticTseReplacement(afterClosing: false);
    }

    /// <summary>
    ///     Gets the availabletse.
    /// </summary>
    public TseStatus TseStatus => _tse != null ? _tse.Status : TseStatus.Disconnected;

    /// <summary>
    ///     Gets the tse backend device.
    /// </summary>
    public TseBase Tse
    {
        get
        {
            // Throws instead of returning the device while another thread holds _changeTseLock, so
            // callers cannot get a TSE that is being swapped. Code running inside the replacement
            // passes this check, because the probe treats the lock owner as not in progress.
            if (_CheckIfTseReplaceIsInProgress())
            {
                throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
            }

            return _tse;
        }
    }

    /// <inheritdoc />
    public override FiscalClientStatus FiscalClientStatus
    {
        get
        {
            // Starts from the status the base class builds for every country and only adds the TSE
            // details.
            var fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();

            // Reading Tse here means a status query during a running replacement throws after the
            // probe's wait, instead of reporting a state.
            if (Tse != null)
            {
                if (Tse.IsInitialized)
                {
                    fiscalClientStatus.State = FiscalClientState.Initialized;
                }

                // Reports exactly one security device, the current TSE. The identifier is empty
                // while no serial is known, and the state comes from the mapping in
                // _GetSecurityDeviceStateFromTseState.
                fiscalClientStatus.SecurityDeviceStates = new List<SecurityDeviceStateElement> {
                    new() {
                        SecurityDeviceIdentifier = _tse.TseSerial ?? string.Empty,
                        State = _GetSecurityDeviceStateFromTseState(_tse.Status) }
                };
            }

            return fiscalClientStatus;
        }
    }

    /// <summary>
    ///     Exports the complete tse memory.
    /// </summary>
    /// <param name="outputStream">Output stream to write tar-archive to.</param>
    /// <param name="deleteData">delete tar-archive and all tse information from tse.</param>
    public void ExportTar(Stream outputStream, bool deleteData)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (outputStream == null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        if (_tse == null)
        {
            throw new Exception("Tse not found.");
        }

        // The check compares the TseImplementationType string, so only a TSE reporting exactly
        // "SwissbitCloud2" is refused here.
        if (_tse.TseImplementationType.Equals("SwissbitCloud2"))
        {
            throw new NotSupportedException("ExportTar not is allowed for SwissbitCloud2 tse, because otherwise data would be lost at archiving.");
        }

        // ExportFullTar returns the transaction marker that CommitTarExport needs. The commit runs
        // only after the whole tar has been written to outputStream, and deleteData is passed on
        // to it.
        var currentTransactionNumber = _tse.ExportFullTar(outputStream, null);
        _tse.CommitTarExport(currentTransactionNumber, deleteData);
    }

    /// <summary>
    ///     Exports the taxonomy from file store
    /// </summary>
    /// <param name="outputStream">The output stream.</param>
    /// <param name="fromDate">From date.</param>
    /// <param name="tillDate">The till date</param>
    /// <param name="type">the selected file type to be exported 0 ->json 1 ->csv </param>
    public void ExportTaxonomy(Stream outputStream, DateTime fromDate, DateTime tillDate, int type = 0)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (outputStream == null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        // Each bound rejects dates at or before a fixed lower limit and any moment later than now.
        // The exception carries no parameter name, so callers cannot tell which date failed.
        if (fromDate <= new DateTime(2015, 12, 31) || fromDate > DateTime.Now)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (tillDate <= new DateTime(2015, 12, 31) || tillDate > DateTime.Now)
        {
            throw new ArgumentOutOfRangeException();
        }

        // Inside GetCashPointClosings, tillDate is widened to the end of its day, and the
        // still-open closing is appended when it has transactions in range.
        var cashPointClosings = GetCashPointClosings(fromDate, tillDate);

        // With no closings nothing is written, not even an empty zip. The type argument is not
        // checked on this path, so an invalid type returns silently when the range is empty.
        if (cashPointClosings.Count <= 0)
        {
            return;
        }

        if (type == 0)
        {
            // IsStreamOwner false keeps outputStream open when the zip stream is disposed at the
            // end of this block, so the caller still owns and closes it. Disposal finishes the zip
            // archive.
            using var zipOutputStream = new ZipOutputStream(outputStream) { IsStreamOwner = false };
            ExportJsonTaxonomyToZipStream(zipOutputStream, cashPointClosings);
        }
        else if (type == 1)
        {
            using var zipOutputStream = new ZipOutputStream(outputStream) { IsStreamOwner = false };
            ExportCsvTaxonomyToZipStream(_logger, zipOutputStream, cashPointClosings);
        }
        else
        {
            throw new ArgumentOutOfRangeException($"Type not valid. Valid values are json = 0, csv = 1 given ({type})");
        }
    }

    /// <inheritdoc />
    public override FiscalResponse InitializeClient(Document startDocument)
    {
        if (startDocument == null)
        {
            throw new ArgumentNullException(nameof(startDocument));
        }

        if (startDocument.UniqueClientId != Client.UniqueClientId)
        {
            throw new ArgumentOutOfRangeException(nameof(startDocument.UniqueClientId), "UniqueClientId doesn't match internal clientId!");
        }

        if (startDocument.DocumentType != DocumentType.NullReceipt)
        {
            throw new ArgumentOutOfRangeException(nameof(startDocument), "Document type of startDocument must be NullReceipt.");
        }

        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // A replacement that fails or finds the lock busy returns null before initializing. The
        // successful path also returns null, so InitializeClient hands back no fiscal response
        // either way.
        if (!_TryPerformAutomaticTseReplacement(afterClosing: false))
        {
            return null;
        }

        // _InitializeTse returns at once when the TSE already reports initialized, so a repeated
        // call does not initialize the device again.
        _InitializeTse(ClientConfiguration.PrimaryTse);

        return null;
    }

    /// <inheritdoc />
    public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException("Migration for this country not implemented.");
    }

    /// <inheritdoc />
    public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException("Migration for this country not implemented.");
    }

    /// <inheritdoc />
    public override FiscalResponse DecommissionClient(Document endDocument)
    {
        if (endDocument == null)
        {
            throw new ArgumentNullException(nameof(endDocument));
        }

        if (endDocument.UniqueClientId != Client.UniqueClientId)
        {
            throw new ArgumentOutOfRangeException(nameof(endDocument.UniqueClientId), "UniqueClientId doesn't match internal clientId!");
        }

        if (endDocument.DocumentType != DocumentType.NullReceipt)
        {
            throw new ArgumentOutOfRangeException(nameof(endDocument), "Document type of startDocument must be NullReceipt.");
        }

        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override void CloudConnectFiscalModuleImplementation()
    {
        // Reconnecting to the cloud gives a chance to re-check certificate expiry and any forced
        // replacement that a pushed configuration requests.
        _TryPerformAutomaticTseReplacement(afterClosing: false);
    }

    /// <inheritdoc />
    public override FiscalResponse CreateDocument(DocumentType documentType)
    {
        // Null receipts and closings start no TSE transaction. _StoreOrCancelDocument relies on
        // this null to tell them apart from a replacement that could not run.
        if (documentType == DocumentType.EndOfDay || documentType == DocumentType.NullReceipt)
        {
            return null;
        }

        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // False means the replacement lock was busy or the replacement failed. Null is returned
        // then instead of starting a transaction on a TSE that is about to change.
        if (!_TryPerformAutomaticTseReplacement(afterClosing: false))
        {
            return null;
        }

        // The started transaction's number, revision and start time come back in the response.
        // _StoreOrCancelDocument copies them onto the document before finishing the transaction.
        return _GetFiscalStartResponseGermany(_tse.StartTransaction(Client.UniqueClientId, documentType));
    }

    /// <inheritdoc />
    public override FiscalResponse CancelDocument(Document document)
    {
        // False means a caller-triggered cancel, not the re-signing of a queued offline document,
        // so taxonomy storage and offline processing both run.
        return _CancelDocument(document, false);
    }

    /// <summary>
    ///     Cancels open transactions.
    /// </summary>
    public List<FiscalResponse> CancelOpenTransactions()
    {
        // Cancels every transaction the TSE lists as started and tries an automatic replacement
        // with each cancel. Returns null, not an empty list, when nothing is open.
        return _CancelOpenTransactionsInternal();
    }

    /// <inheritdoc />
    public override FiscalResponse StoreDocument(Document document)
    {
        // False means a caller-triggered store: the document is written to the taxonomy and queued
        // offline documents may be re-signed afterwards.
        return _StoreDocument(document, false);
    }

    /// <inheritdoc />
    public override IReadOnlyList<string> GetDocumentMandatoryFields(Type t)
    {
        var mandatoryFields = new List<string>();

        // Collects the properties marked with the German required attribute, then appends the base
        // list. The combined list is returned as is, without removing names that appear in both.
        PropertyValidation.ProcessRequiredAttributes<GermanFiscalisationRequiredAttribute>(t, propertyInfo =>
                               {
                                   mandatoryFields.Add(propertyInfo.Name);
                               }
                           );

        mandatoryFields.AddRange(base.GetDocumentMandatoryFields(t));

        return mandatoryFields.AsReadOnly();
    }

    /// <inheritdoc />
    public override string GetUniqueCashRegisterId()
    {
        // Derived only from the store and terminal number, so two clients with the same pair get
        // the same register id.
        return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
    }

    /// <inheritdoc />
    public override List<FileDto> GetAllEndOfDayFileList()
    {
        // Only the local TaxonomyFileStore can list closing files. In the cloud environment the
        // store is a CloudTaxonomyStore and this throws.
        if (_taxonomyFileStore is not TaxonomyFileStore taxonomyFileStore)
        {
            throw new NotSupportedException("Its only implemented for taxonomy file store");
        }

        return taxonomyFileStore.GetAllClosingFiles(Client.UniqueClientId);
    }

    /// <inheritdoc />
    public override void UploadEodFilesToCloud(IEnumerable<FileDto> files)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (_taxonomyCloudStore == null)
        {
            throw new NotSupportedException("Can't be uploaded because germany cloud store is null (Check configuration and/or update client)");
        }

        if (_taxonomyFileStore is not TaxonomyFileStore taxonomyFileStore)
        {
            throw new NotSupportedException("Its only implemented for taxonomy file store");
        }

        // Only cash point closing files are uploaded; entries of other file types are ignored.
        foreach (var file in files.Where(f => f.FileType == RfFileType.CashpointClosing))
        {

            // The closing number comes from the named group cln of the store's file name pattern.
            // Names that do not match, or whose group does not parse as an int, are skipped
            // without any error to the caller.
            var fileNameMatch = Regex.Match(file.FileName, TaxonomyStoreConstants.FS_FILE_NAME_RX);
            if (fileNameMatch.Success && int.TryParse(fileNameMatch.Groups["cln"].Value, out var cln))
            {
                // Each closing is reloaded from the local store by its number and written to the
                // cloud archive. Only FileName and FileType of each entry are used.
                var cpc = taxonomyFileStore.LoadCashPointClosing(Client.UniqueClientId, cln);
                _taxonomyCloudStore.StoreCashPointClosing(Client.UniqueClientId, cpc);
            }

        }

    }

    /// <summary>
    /// Performs Germany-specific actions after configuration push completes.
    /// Sends a monitoring event indicating whether replaceTse was applied.
    /// </summary>
    public override void ReportAfterConfigurationPush()
    {
        var germanConfig = Client?.FiscalModulImplementationConfiguration as ClientConfigurationGermany;
        // The configuration counts as replaced whenever it carries a ReplaceTse entry. With none,
        // the event is a warning whose text reads "Configuration updated in client not
        // successfully".
        var replaced = germanConfig?.ReplaceTse != null;
        var notReplacedPrefix = replaced ? string.Empty : "not ";

        // Event logging failures are logged locally and never interrupt the configuration push.
        try
        {
            _LogTseEvent(replaced ? LogLevels.Success : LogLevels.Warning, LogTypes.ClientConfiguration, "Configuration updated in client " + notReplacedPrefix + "successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error on sending LogEvent");
        }
    }

    /// <summary>
    /// Get TSE Signature count
    /// </summary>
    /// <returns></returns>
    public int GetTseOpenofflineSignatureCount()
    {
        if (_tse == null)
        {
            throw new InvalidOperationException("Tse not found.");
        }

        // The serial is read through Tse, so during a replacement this throws after the probe's
        // wait. In the cloud environment the count is 0.
        return _GetTseOpenOfflineSignatureCount(Tse.TseSerial);
    }

    /// <summary>
    /// Gets the open offline signatures.
    /// </summary>
    /// <returns>Open offline signatures.</returns>
    public List<long> GetOpenOfflineSignatures()
    {
        // The offline queue exists only as local files, so this method has nothing to read in the
        // cloud environment.
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            throw new NotImplementedException("Not available for cloud environment");
        }

        if (_tse == null)
        {
            throw new InvalidOperationException("Tse not found.");
        }

        if (string.IsNullOrEmpty(Tse.TseSerial))
        {
            throw new InvalidOperationException("Tse serial not set.");
        }

        // Each TSE serial has its own queue folder, <client storage>/offlineTseStorage/<serial>.
        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH, Tse.TseSerial);
        var fiscalNumbers = new List<long>();
        if (!Directory.Exists(storagePath))
        {
            return fiscalNumbers;
        }

        // _addOfflineTseStorage names the files with a yyyyMMddHHmmssfffff timestamp, so an
        // ordinal sort gives the oldest first and the numbers come back in queue order.
        var files = Directory.GetFiles(storagePath, "*.tse").OrderBy(s => s).ToList();
        if (files.Count == 0)
        {
            return fiscalNumbers;
        }

        foreach (var file in files)
        {
            // Deserialization runs outside the try, so an unreadable file throws to the caller.
            // Only an error while reading the number stops the scan and returns what was collected
            // so far.
            OfflineTseDocumentStorage storage = JsonConvert.DeserializeObject<OfflineTseDocumentStorage>(File.ReadAllText(file ?? ""));
            try
            {
                // Documents queued before any TSE number was assigned still carry the -99 marker
                // and are left out of the list.
                if (storage.Document.FiscalDocumentNumber != -99)
                {
                    fiscalNumbers.Add(storage.Document.FiscalDocumentNumber);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting fiscal document number from offline tse file.");
                break;
            }

        }


        return fiscalNumbers;
    }


    /// <summary>
    ///     Processes the tse offline transactions.
    /// </summary>
    /// <param name="count">number of transactions. -1 = all transactions, else count transactions.</param>
    public void ProcessTseOpenOfflineSignatures(int count)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (_tse == null)
        {
            throw new InvalidOperationException("Tse not found.");
        }

        // The same rule as in _processOfflineTseStorage, checked here so a bad count fails before
        // the queue is touched. -1 processes every file, 1 or more processes that many of the
        // oldest files, and 0 or anything below -1 is rejected.
        if (count < -1 || count == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(count), "Count must be -1 (process all) or greater 0.");
        }

        // The serial is read through Tse, and only queue files under the current serial are
        // processed.
        _processOfflineTseStorage(Tse.TseSerial, count);
    }

    /// <summary>
    ///     Replaces the TSE device
    /// </summary>
    /// <param name="newTseDriver">The new TSE driver</param>
    /// <param name="newTseParameter">Optional: The TSE parameter for the tsedriver (Swissbit)</param>
    /// <param name="forceReplace">Should we force that the current TSE is replaced - in case the cloud Tse is still deleted, this can cause</param>
    public void ReplaceTse(TseDriver newTseDriver, bool forceReplace = false, List<ConfigurationParameter> newTseParameter = null)
    {
        // Manual replacement works with locally attached hardware and local offline folders, so
        // the cloud environment is refused.
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            throw new NotImplementedException("Not available for cloud environment");
        }

        // Guard: refuse immediately if a replacement is already in progress (lock held by another background thread)
        if (_CheckIfTseReplaceIsInProgress(timeout: 0))
        {
            // A zero timeout makes this a pure test: it never waits for the lock and does not keep
            // it for the rest of the method.
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (ClientConfiguration.PrimaryTse == null)
        {
            throw new InvalidOperationException("Primary tse is not set for this configuration.");
        }

        // Only the two Swissbit drivers can be replaced here. Together with the later check that
        // the old and new driver match, the cloud and hardware variants cannot be swapped for each
        // other.
        if (!ClientConfiguration.PrimaryTse.TseDriver.In(TseDriver.Swissbit, TseDriver.SwissbitCloud))
        {
            throw new NotSupportedException("Replace tse method only supported for swissbit and swissbit cloud tse.");
        }

        var oldTseDriver = ClientConfiguration.PrimaryTse.TseDriver;

        // Enumerated once and reused for the presence check, the archive decision and the choice
        // of device below.
        var swissbitHardware = SwissbitHardwareDevice.GetNewLocalSecuritySystems(false).ToList();

        if (newTseDriver == TseDriver.Swissbit)
        {
            // For hardware, at least one further device must be attached, or the replacement
            // cannot start.
            if (swissbitHardware is null || swissbitHardware.Count == 0)
            {
                throw new InvalidOperationException("No tse for replace found at the system.");
            }
        }

        //If the primary currently used tse is not the one being available to be replaced - we should go ahead with the replacement. Otherwise we assume, that the tse
        //is in some state that should lead to replacement
        if ((oldTseDriver == TseDriver.Swissbit && swissbitHardware.Any(a => a.TseSerial != ClientConfiguration.PrimaryTse.TseId))
            || oldTseDriver == TseDriver.SwissbitCloud)
        {
            // Archiving first keeps the old TSE's memory in the taxonomy stores. With forceReplace
            // false an export error aborts the replacement. With forceReplace true the error is
            // only logged and the replacement goes on.
            ArchiveTar(throwException:!forceReplace);
        }

        if (newTseDriver != oldTseDriver)
        {
            throw new NotSupportedException("Change of tse type not supported.");
        }

        if (newTseDriver == TseDriver.Swissbit)
        {
            // The first listed device is used. Unlike _GetFirstNewSwissbitDevice, no serial filter
            // is applied here.
            var swissbitDevice = swissbitHardware.First();

            // Credentials come from newTseParameter when given, otherwise from the current primary
            // configuration. Each of adminPuk, adminPin and timeAdminPin must be present, or First
            // throws.
            TseBase tse = new SwissbitHardware(swissbitDevice.TseSerial, _logger, Client.UniqueClientId, GetUniqueCashRegisterId(), (newTseParameter ?? ClientConfiguration.PrimaryTse.TseParameter).First(f => f.ParameterName == "adminPuk").ParameterValue,
                (newTseParameter ?? ClientConfiguration.PrimaryTse.TseParameter).First(f => f.ParameterName == "adminPin").ParameterValue, (newTseParameter ?? ClientConfiguration.PrimaryTse.TseParameter).First(f => f.ParameterName == "timeAdminPin").ParameterValue);

            // Only an uninitialized device is accepted; anything else ends in the exception below.
            if (tse.Status == TseStatus.NotInitialized)
            {
                // The old id, parameters and driver are saved, so the catch block can restore the
                // primary configuration if initialization fails.
                var oldTseId = ClientConfiguration.PrimaryTse.TseId;
                List<ConfigurationParameter> oldTseParameter = ClientConfiguration.PrimaryTse.TseParameter;
                try
                {
                    // The TseId is set to the literal "NEW" before Initialize runs. The callback
                    // then replaces the whole primary configuration with the one Initialize hands
                    // back, copies certificate and serial from the new device, and stores it.
                    ClientConfiguration.PrimaryTse.TseId = "NEW";
                    ClientConfiguration.PrimaryTse.TseDriver = newTseDriver;
                    ClientConfiguration.PrimaryTse.TseParameter = newTseParameter ?? ClientConfiguration.PrimaryTse.TseParameter;

                    tse.Initialize(Client.UniqueClientId, GetUniqueCashRegisterId(), ClientConfiguration.PrimaryTse, tseConfiguration =>
                    {
                        ClientConfiguration.PrimaryTse = tseConfiguration;
                        ClientConfiguration.UsedTseCertificate = tse.TseCertificate;
                        ClientConfiguration.UsedTseSerial = tse.TseSerial;
                        StoreConfiguration(ClientConfiguration);
                    }, true);

                    // _tse switches to the new device only after Initialize returned without
                    // error.
                    _tse = tse;
                }
                catch (Exception)
                {
                    // The rollback writes the saved values back into the primary configuration,
                    // takes certificate and serial from the still-current _tse, and stores the
                    // result before rethrowing.
                    ClientConfiguration.PrimaryTse.TseId = oldTseId;
                    ClientConfiguration.PrimaryTse.TseDriver = oldTseDriver;
                    ClientConfiguration.PrimaryTse.TseParameter = oldTseParameter;

                    // restore data of old tse
                    ClientConfiguration.UsedTseCertificate = _tse.TseCertificate;
                    ClientConfiguration.UsedTseSerial = _tse.TseSerial;

                    StoreConfiguration(ClientConfiguration);

                    throw;
                }
            }
            else
            {
                throw new InvalidOperationException("No uninitialized tse found at the system.");
            }
        }
        else if (newTseDriver == TseDriver.SwissbitCloud)
        {
            // For the cloud variant no device is created locally. The client record is downloaded
            // from the cloud with the module's credentials, and its primary TSE is taken over.
            var cloudConnector = new CloudConnector(_logger, ValidationErrorSource, CloudService?.ProxyConfiguration);

            cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);
            var fiscalClient = FiscalModuleManagement.DownloadFiscalClientFromCloud(cloudConnector, Client.LicenseConsumerId, Client.StoreNumber, Client.TerminalNumber, true, _logger, this.FiscalModuleEnvironment);

            cloudConnector.SignOut();

            if (fiscalClient != null)
            {
                // The downloaded client must hold a German configuration whose primary TSE uses
                // the SwissbitCloud driver. Otherwise the local configuration stays unchanged and
                // the exception names the failed check.
                if (fiscalClient.FiscalModulImplementationConfiguration is ClientConfigurationGermany germanyConfiguration)
                {
                    if (germanyConfiguration.PrimaryTse != null && germanyConfiguration.PrimaryTse.TseDriver == TseDriver.SwissbitCloud)
                    {
                        ClientConfiguration.PrimaryTse = germanyConfiguration.PrimaryTse;
                        // Loading may throw TssDeletedException for this driver. The
                        // shouldProvisionOnError flag matters only for the Fiskaly driver.
                        _LoadTse(ClientConfiguration.PrimaryTse, true);
                    }
                    else
                    {
                        throw new InvalidOperationException("Client configuration of downloaded client has another tse type.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Client configuration of downloaded client is not a germany configuration.");
                }
            }
            else
            {
                throw new InvalidOperationException("Error getting fiscal client from cloud.");
            }
        }

        // upload the data of the new primary tse to the cloud and move the offline storage to the new tse serial
        _UploadTseDataAfterInitialisation(ClientConfiguration, true);
        // The first queue folder of another serial that still holds documents is moved under the
        // new serial, so those documents are re-signed by the new device.
        _MoveOfflineFolder(Tse.TseSerial, GetClientStoragePath());
    }

    /// <summary>
    ///     Performs the TSE self test.
    /// </summary>
    /// <param name="cashRegisterId">CashRegisterId</param>
    public void RunSelfTest(string cashRegisterId = "SELFTEST")
    {
        // Unlike most entry points, this returns quietly during a replacement, so the self test is
        // simply skipped for that call.
        if (_CheckIfTseReplaceIsInProgress())
        {
            return;
        }

        // Requires _tse to be set; there is no "Tse not found." check here.
        _tse.RunSelfTest(cashRegisterId, false);
    }

    /// <summary>
    ///     Updates the firmware of tse
    /// </summary>
    public string UpdateTseFirmware(string version)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // Version.Parse throws on malformed input, and ToString(3) needs major, minor and build,
        // so "1.2" fails. The input "1.2.3" becomes "1_2_3" for the file name.
        var targetVersion = Version.Parse(version);
        var fileVersion = targetVersion.ToString(3).Replace(".", "_");

        // Both the configured driver and the loaded object must be Swissbit hardware. Either
        // mismatch only logs a warning and returns an empty string instead of throwing.
        if (ClientConfiguration?.PrimaryTse?.TseDriver != TseDriver.Swissbit)
        {
            _logger.LogWarning("Replace tse method only supported for swissbit tse.");
            return string.Empty;
        }

        if (_tse is not SwissbitHardware swissbitHardware)
        {
            _logger.LogWarning("Replace tse method only supported for swissbit tse.");
            return string.Empty;
        }

        // Firmware images are read from an Implementation/Germany/Tse/Swissbit folder beside the
        // running assembly.
        var directoryPath = Path.Combine(NorleZo.Common.IO.Path.AssemblyDirectory, "Implementation", nameof(Germany), nameof(Tse), "Swissbit");
        string fileName = string.Empty;

        if (!Directory.Exists(directoryPath))
        {
            throw new DirectoryNotFoundException($"Firmware update path '{directoryPath}' not found.");
        }

        // Release firmware uses the requested version: for 1.2.3 the file is
        // RLS_1_2_3.ucp_swissbit_tse_usb.bin.
        if (swissbitHardware.TseStatus.FirmwareType == "RLS")
        {
            fileName = Path.Combine(directoryPath, $"RLS_{fileVersion}.ucp_swissbit_tse_usb.bin");
        }
        else if (swissbitHardware.TseStatus.FirmwareType == "DEV")
        {
            // Development firmware ignores the requested version and toggles. A device on 1.1.100
            // gets the 1.1.200 image, any other version gets 1.1.100, and targetVersion is
            // overwritten to match.
            if (swissbitHardware.TseStatus.TseSoftwareVersion == new Version(1, 1, 100))
            {
                fileName = Path.Combine(directoryPath, "DEV_1_1_200.ucp_swissbit_tse_usb.bin");
                targetVersion = new Version(1, 1, 200);
            }
            else
            {
                fileName = Path.Combine(directoryPath, "DEV_1_1_100.ucp_swissbit_tse_usb.bin");
                targetVersion = new Version(1, 1, 100);
            }
        }
        else
        {
            throw new NotSupportedException($"Firmware type of '{swissbitHardware.TseStatus.FirmwareType}' not supported.");
        }

        // The status is checked only after the file name is chosen, so an unsupported firmware
        // type is reported before a disconnected device.
        if (!swissbitHardware.Status.In(TseStatus.Connected, TseStatus.ConnectedWarning))
        {
            throw new InvalidOperationException("Tse is not in status connected, please try again later.");
        }

            if (File.Exists(fileName))
        {
            //Need to create tar file, because after firmware update software version and other related informations changing; so you need to have one archive with old software version
            var currentCashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(Client.UniqueClientId);
            // Both flags are false, so the tar is neither committed with deletion nor archived.
            // Locally the temp tar file is kept and its path logged. In the cloud environment
            // _ExportTarAndArchive rejects archiveData false, so the update stops here.
            _ExportTarAndArchive(currentCashPointClosingNumber, false, false);
            // The cloud is told the new version only when FirmwareUpdate reports success. The
            // version read from the device afterwards is returned either way.
            if (swissbitHardware.FirmwareUpdate(fileName, targetVersion))
            {
                CallBufferedCloudFunction(new CloudFunctionCall
                {
                    FunctionRelativeUrl = $"configuration/de/clientConfiguration/{Client.UniqueClientId}/tseVersion",
                    Method = Method.POST,
                    Parameters = new List<CloudFunctionCallParameter> { new("tseVersionInformation", $"SWISSBIT:{swissbitHardware.TseStatus.TseFormFactor}:{swissbitHardware.TseStatus.TseSoftwareVersion}", ParameterType.QueryString) }
                });
            }

            return swissbitHardware.TseStatus.TseSoftwareVersion.ToString(3);
        }

        // Reached only when the selected image file does not exist; nothing has been exported at
        // that point.
        throw new FileNotFoundException($"Firmware update file '{fileName}' not found.");
    }

    /// <summary>
    ///     Dispose unmanaged resources.
    /// </summary>
    public override void Dispose()
    {
        // Base resources are released first, then the TSE if its type is disposable; other TSE
        // types are left as they are.
        base.Dispose();

        if (_tse is IDisposable tseDisposable)
        {
            tseDisposable.Dispose();
        }
    }

    #region Static Methods

    /// <summary>
    ///     Exports the csv taxonomy to zip stream.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="zipOutputStream">The zip output stream.</param>
    /// <param name="closingList">Closing List</param>
    /// <param name="folderPrefix">Folder prefix for zip entry names</param>
    public static void ExportCsvTaxonomyToZipStream(ILogger logger, ZipOutputStream zipOutputStream, List<CashPointClosing> closingList, string folderPrefix = "")
    {
        // CsvExport decides the entry layout; folderPrefix is passed through unchanged.
        var csvExport = new CsvExport(logger);
        csvExport.ExportToZipStream(closingList, zipOutputStream, folderPrefix);
    }

    /// <summary>
    ///     Exports the json taxonomy to zip stream.
    /// </summary>
    /// <param name="zipOutputStream">The zip output stream.</param>
    /// <param name="closingList">closingList</param>
    /// <param name="folderPrefix">Folder prefix for zip entry names</param>
    public static void ExportJsonTaxonomyToZipStream(ZipOutputStream zipOutputStream, List<CashPointClosing> closingList, string folderPrefix = "")
    {
        // One zip entry per closing, named prefix + business date as yyyyMMdd + "_" + closing
        // number + ".json". A closing without business date takes today's date, so closing 12
        // under prefix "tax/" becomes tax/yyyyMMdd_12.json.
        foreach (var element in closingList)
        {
            using var jsonMemoryStream = new MemoryStream();
            using var sw = new StreamWriter(jsonMemoryStream);
            var zipEntry = new ZipEntry(folderPrefix + (element.Head.BusinessDate?.ToString("yyyyMMdd") ?? DateTime.Now.ToString("yyyyMMdd")) + "_" + element.Number + ".json")
            {
                DateTime = DateTime.Now
            };

            // Each closing is wrapped in a Coordinate object, so the JSON root holds a
            // CashPointClosing property instead of the closing itself.
            var json = JsonConvert.SerializeObject(new Coordinate
            {
                CashPointClosing = element
            });

            sw.Write(json);

            // The writer buffers, so it must be flushed before the memory stream is rewound and
            // copied; otherwise the entry would come out short or empty.
            sw.Flush();

            jsonMemoryStream.Seek(0, SeekOrigin.Begin);
            zipOutputStream.PutNextEntry(zipEntry);
            // The entry is copied through a 4096-byte buffer, and CloseEntry ends it so the next
            // PutNextEntry starts a fresh entry.
            StreamUtils.Copy(jsonMemoryStream, zipOutputStream, new byte[4096]);
            zipOutputStream.CloseEntry();
        }
    }

    /// <summary>
    ///     Archives the tar.
    /// </summary>
    /// <param name="deleteData">if set to <c>true</c> delete data after commit.</param>
    /// <param name="throwException">if set to <c>true</c> [throw exception].</param>
    internal void ArchiveTar(bool deleteData = false, bool throwException = false)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // The tar is filed under the number of the currently open closing in the taxonomy store.
        var currentCashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(Client.UniqueClientId);

        try
        {
            _ExportTarAndArchive(currentCashPointClosingNumber, deleteData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error exporting data from old tse, try to run self test and try again. Look at log file.");
            _logger.LogInformation("You can force the replace setting forceReplace to true.");

            // ReplaceTse passes throwException as the inverse of forceReplace, so a forced
            // replacement continues past export errors.
            if (throwException)
            {
                throw;
            }
        }
    }

    /// <summary>
    ///     Gets the open end of day (cash point closing closing).
    /// </summary>
    /// <param name="uniqueClientId">The unique client identifier.</param>
    /// <param name="document">The document.</param>
    /// <returns>An end of day cash point closing instance</returns>
    internal CashPointClosing GetOpenEndOfDayCashPointClosing(Guid uniqueClientId, Document document)
    {
        // The register id passed on is derived from store and terminal number.
        return _taxonomyGenerator.GetOpenEndOfDayCashPointClosing(uniqueClientId, document, this.GetUniqueCashRegisterId());
    }

    /// <summary>
    ///     Gets the type of the TSE transaction.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="isTraining">if set to <c>true</c> [is training] document.</param>
    /// <param name="isCancelDocument">if set to <c>true</c> [is cancel document].</param>
    /// <returns>Transaction type.</returns>
    /// <exception cref="System.NotImplementedException">Requested document type not implemented.</exception>
    internal static TransactionType _GetTseTransactionType(DocumentType type, bool isTraining, bool isCancelDocument)
    {
        // Cancellation wins over training, and training wins over the document type, so a
        // cancelled training receipt is signed as AvBelegabbruch.
        if (isCancelDocument)
        {
            return TransactionType.AvBelegabbruch;
        }

        if (isTraining)
        {
            return TransactionType.AvTraining;
        }

        // Any type missing from the mapping throws, so every document type that reaches receipt
        // signing must be listed in SupportedDocumentTypesMapping.
        if (GermanyValidation.SupportedDocumentTypesMapping.ContainsKey(type))
        {
            return GermanyValidation.SupportedDocumentTypesMapping[type];
        }

        throw new NotImplementedException("Requested document type not implemented.");
    }

    /// <summary>
    ///     Gets the Cash-point closings
    /// </summary>
    /// <param name="fromDate">From date.</param>
    /// <param name="tillDate">Till date.</param>
    internal List<CashPointClosing> GetCashPointClosings(DateTime fromDate, DateTime tillDate)
    {
        // The upper bound is midnight after tillDate, so the whole last day is included whatever
        // time tillDate carries.
        var cashPointClosings = _taxonomyFileStore.LoadCashPointClosings(Client.UniqueClientId, fromDate, tillDate.Date.AddDays(1));

        // The open closing exists only as header, security data and transactions in the store. It
        // is rebuilt here as a closing, so exports include documents that are not yet closed.
        var currentClosingNr = _taxonomyFileStore.GetOpenCashPointClosingNumber(Client.UniqueClientId);
        var currentTransactions = _taxonomyFileStore.LoadTransactions(Client.UniqueClientId, currentClosingNr);

        // The comparison uses tillDate plus one day without cutting to midnight. For a tillDate at
        // 10:00, the open closing is added when any of its transactions started by 10:00 of the
        // following day.
        if (currentTransactions.Any(t => t.Head.TimestampStart <= tillDate.AddDays(1)))
        {
            var currentClosingHead = _taxonomyFileStore.LoadCashPointClosingHeader(Client.UniqueClientId, currentClosingNr);
            var currentClosingSecurity = _taxonomyFileStore.LoadCashPointClosingSecurity(Client.UniqueClientId, currentClosingNr);

            // The rebuilt open closing is appended after the stored closings, so it is the last
            // element of the list.
            cashPointClosings.Add(TaxonomyGenerator.CreateEndOfDayCashPointClosing(_logger, currentClosingHead, currentClosingSecurity, currentTransactions, currentClosingNr, null));
        }

        return cashPointClosings;
    }

    /// <summary>
    /// Checks TSE status and if the certificate is expired set _tseReplacementRequired accordingly.
    /// </summary>
    internal void CheckCertificateValidityForReplacement()
    {
        // During a replacement the state is left unchanged, so the running replacement keeps the
        // verdict it started with.
        if (_CheckIfTseReplaceIsInProgress())
        {
            return;
        }

        // Reset first, so that disabling automatic replacement or removing ReplaceTse clears any
        // earlier verdict on the next call.
        _tseReplacementRequired = TseReplacementState.None;

        if (_tse == null || !ClientConfiguration.AutomaticTseReplacementEnabled || ClientConfiguration.ReplaceTse == null)
        {
            return;
        }

        // A defective device is replaced at once, whatever its certificate date.
        if (_tse.Status == TseStatus.Defective)
        {
            _tseReplacementRequired = TseReplacementState.ImmediateReplacement;
            _logger.LogWarning("TSE is defective. Immediate replacement required.");
            return;
        }

        _tseReplacementRequired = DetermineReplacementState(_tse.CertificateExpirationDate);

        if (_tseReplacementRequired == TseReplacementState.ImmediateReplacement)
        {
            _logger.LogWarning($"TSE certificate expires or is already expired (expiry: {_tse.CertificateExpirationDate}). Immediate replacement required.");
        }
        else if (_tseReplacementRequired == TseReplacementState.PendingReplacement)
        {
            _logger.LogWarning($"TSE certificate expires soon (expiry: {_tse.CertificateExpirationDate}). Replacement after closing required.");
        }
    }

    /// <summary>
    /// Determines TSE replacement state based on certificate expiry
    /// </summary>
    /// <param name="expirationDate"></param>
    /// <returns>TSE replacement state</returns>
    internal static TseReplacementState DetermineReplacementState(DateTimeOffset? expirationDate)
    {
        // Without an expiry date nothing can be decided, so no replacement is requested.
        if (expirationDate == null)
        {
            return TseReplacementState.None;
        }

        var expiry = expirationDate.Value;
        // The cast truncates toward zero. 3.9 days left gives 3 and immediate replacement; 4.2
        // gives 4 and pending; 14.9 gives 14 and still pending; 15.0 gives none. An already
        // expired certificate gives 0 or less and is immediate as well.
        var daysUntilExpiry = (int)(expiry - DateTimeOffset.Now).TotalDays;

        if (daysUntilExpiry <= 3)
        {
            return TseReplacementState.ImmediateReplacement;
        }

        if (daysUntilExpiry <= 14)
        {
            return TseReplacementState.PendingReplacement;
        }

        return TseReplacementState.None;
    }

    /// <summary>
    ///     Gets the TSE receipt.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <returns></returns>
    internal static TseReceipt _GetTseReceipt(Document document)
    {
        // Gross values of VAT positions are summed per VatIdentification and converted to cents.
        // Ids 1 to 4 each get their own bucket, while 5, 6 and 7 share the last one. Math.Round on
        // a decimal rounds half to even, so 12.345 becomes 1234 cents.
        var positionsPayment = Convert.ToInt64(Math.Round(document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Where(w => w.VatIdentification == 1).Sum(s => s.GrossValue) * 100, 0));
        var lowerRatePayment = Convert.ToInt64(Math.Round(document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Where(w => w.VatIdentification == 2).Sum(s => s.GrossValue) * 100, 0));
        var averageRatePayment = Convert.ToInt64(Math.Round(document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Where(w => w.VatIdentification == 3).Sum(s => s.GrossValue) * 100, 0));
        var zeroRatePayment = Convert.ToInt64(Math.Round(document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Where(w => w.VatIdentification == 4).Sum(s => s.GrossValue) * 100, 0));
        var flatRatePayment = Convert.ToInt64(Math.Round(document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Where(w => w.VatIdentification == 5 || w.VatIdentification == 6 || w.VatIdentification == 7).Sum(s => s.GrossValue) * 100, 0));

        // Payments whose type converts to a business case count against the VAT bucket of their
        // own VatIdentification, with the sign reversed. Goods of 10.00 under id 1 and such a
        // payment of 2.50 under id 1 give 1000 - 250 = 750 cents.
        positionsPayment += Convert.ToInt64(Math.Round((decimal)document.Payments.Where(w => w.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType)).Where(w => w.VatIdentification == 1).Sum(s => -s.Amount) * 100, 0));
        lowerRatePayment += Convert.ToInt64(Math.Round((decimal)document.Payments.Where(w => w.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType)).Where(w => w.VatIdentification == 2).Sum(s => -s.Amount) * 100, 0));
        averageRatePayment += Convert.ToInt64(Math.Round((decimal)document.Payments.Where(w => w.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType)).Where(w => w.VatIdentification == 3).Sum(s => -s.Amount) * 100, 0));
        zeroRatePayment += Convert.ToInt64(Math.Round((decimal)document.Payments.Where(w => w.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType)).Where(w => w.VatIdentification == 4).Sum(s => -s.Amount) * 100, 0));
        flatRatePayment += Convert.ToInt64(Math.Round((decimal)document.Payments.Where(w => w.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType)).Where(w => w.VatIdentification == 5 || w.VatIdentification == 6 || w.VatIdentification == 7).Sum(s => -s.Amount) * 100, 0));

        // The transaction type comes from _GetTseTransactionType, so training documents are signed
        // as AvTraining. Cancellations do not reach this builder, because _CancelDocument signs
        // with a zero receipt.
        var receipt = new TseReceipt(document.FiscalDocumentNumber, document.FiscalDocumentRevision,
                                     _GetTseTransactionType(document.DocumentType, document.IsTraining, false), positionsPayment,
                                     lowerRatePayment, averageRatePayment, zeroRatePayment, flatRatePayment);

        // The remaining payments are grouped by currency with EUR mapped to null. Euro amounts are
        // therefore passed without an ISO code, and each foreign currency keeps its own.
        using (var enumerator = document.Payments
                                        .Where(w => !GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType))
                                        .Select(i => i.CurrencyIsoCode == "EUR" ? null : i.CurrencyIsoCode)
                                        .Distinct()
                                        .GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var isoCode = enumerator.Current;
                // For each currency, cash and non-cash totals are formed separately. EUR cash 20,
                // EUR card 5 and USD cash 10 give (cash, 2000, null), (non-cash, 500, null) and
                // (cash, 1000, USD).
                var cashAmount = document.Payments
                                         .Where(w => !GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType))
                                         .Where(w => (w.CurrencyIsoCode == "EUR" ? null : w.CurrencyIsoCode) == isoCode)
                                         .Where(_IsCashPayment)
                                         .Sum(i => i.Amount);

                var nonCashAmount = document.Payments
                                            .Where(w => !GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey((PaymentType)w.PaymentType))
                                            .Where(w => (w.CurrencyIsoCode == "EUR" ? null : w.CurrencyIsoCode) == isoCode)
                                            .Where(p => !_IsCashPayment(p))
                                            .Sum(i => i.Amount);

                // Zero totals are skipped, so a currency whose payments cancel out adds no payment
                // line.
                if (cashAmount != 0)
                {
                    receipt.AddPayment(true, Convert.ToInt64(Math.Round(cashAmount * 100, 0)), isoCode);
                }

                if (nonCashAmount != 0)
                {
                    receipt.AddPayment(false, Convert.ToInt64(Math.Round(nonCashAmount * 100, 0)), isoCode);
                }
            }
        }

        return receipt;
    }

    #endregion

    #region Overrides

    /// <inheritdoc />
    protected override void StoreConfiguration(ClientConfigurationGermany configuration)
    {
        // Every save is followed by a buffered POST of the whole configuration as JSON. The cloud
        // copy is therefore sent on every call, including the several saves made during one
        // replacement.
        base.StoreConfiguration(configuration);

        CallBufferedCloudFunction(new CloudFunctionCall
        {
            FunctionRelativeUrl = $"configuration/de/clientConfiguration/{Client.UniqueClientId}",
            Method = Method.POST,
            Body = JsonConvert.SerializeObject(configuration)
        });
    }

    /// <inheritdoc />
    protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
    {
        var validationResults = new List<DocumentValidationError>();

        // Closings have no document id rules. For every other type, an id longer than 40
        // characters is an error.
        if (!document.DocumentType.In(DocumentType.EndOfDay) && !string.IsNullOrEmpty(document.DocumentId) && document.DocumentId.Length > 40)
        {
            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document id '" + document.DocumentId + "' must not be longer than 40 characters."));
        }

        // Duplicates are checked against the generator's known references using the first 40
        // characters of the id. Reprints skip this test.
        if (!document.DocumentType.In(DocumentType.EndOfDay) && !string.IsNullOrEmpty(document.DocumentId) && !reprintDocument && _taxonomyGenerator.DocumentReferences.ContainsKey(document.DocumentId.CheckedSubStringNullReturn(0, 40)))
        {
            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Duplicate document id: " + document.DocumentId));
        }

        if (document == null)
        {
            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "document must be set.", ValidationErrorSource));
        }
        else
        {
            // Validate the user
            GermanyValidation.ValidateUser(validationResults, document.User);

            // End-of-day documents get only the user check above; everything below applies to the
            // other types.
            if (!document.DocumentType.In(DocumentType.EndOfDay))
            {
                if (!GermanFiscalProperties.SupportedDocumentTypesList.Contains(document.DocumentType))
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"Document type '{document.DocumentType}' not supported."));
                }

                if (string.IsNullOrEmpty(document.DocumentId))
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"DocumentId must be set."));
                }

                // Comparing with Activator.CreateInstance of the property's type tests for that
                // type's default value, which is a date that was never set.
                if (document.CreateDate.Equals(Activator.CreateInstance(document.CreateDate.GetType())))
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"CreateDate must be set."));
                }

                if (document.BookDate.Equals(Activator.CreateInstance(document.BookDate.GetType())))
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"BookDate must be set."));
                }

                // -99 marks a document without a TSE transaction yet and is accepted. Other
                // negative numbers are only warnings here, while _StoreOrCancelDocument rejects
                // them with an exception.
                if (document.FiscalDocumentNumber < 0 && document.FiscalDocumentNumber != -99)
                {
                    validationResults.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                                                                      "FiscalDocumentNumber must be greater 0, you have to call CreateDocument before using StoreDocument.",
                                                                      ValidationErrorSource));
                }

                if (document.FiscalDocumentRevision < 0 && document.FiscalDocumentRevision != -99)
                {
                    validationResults.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                                                                      "FiscalDocumentRevision must be greater 0, you have to call CreateDocument before using StoreDocument.",
                                                                      ValidationErrorSource));
                }

                if (document.User == null)
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"User must be set"));
                }
                else if (string.IsNullOrEmpty(document.User.Id))
                {
                    validationResults.Add(GermanyValidation._GetHeaderError($"User.Id must be set"));
                }

                // A missing partner is only a warning. It is reported when the absolute gross sum
                // of items and discounts or surcharges exceeds
                // Document.SmallAmountInvoiceMaxAmount on an invoice or receipt; internal
                // transactions are exempt.
                if (document.DocumentType != DocumentType.InternalTransaction && document.Partner == null)
                {
                    if (Math.Abs(document.Positions.Where(w => w.Type.In(DocumentPositionType.Item, DocumentPositionType.DiscountOrSurcharge)).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue)) > Document.SmallAmountInvoiceMaxAmount &&
                        document.DocumentType.In(DocumentType.Invoice, DocumentType.Receipt))
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"Partner should be set when total amount is greater than {Document.SmallAmountInvoiceMaxAmount} EUR."));
                    }
                }

                if (document.Partner != null)
                {
                    if (document.Partner.PartnerType != PartnerType.Regular)
                    {
                        validationResults.Add(GermanyValidation._GetHeaderError($"{nameof(document.Partner)}.{nameof(document.Partner.PartnerType)} must be {PartnerType.Regular}"));
                    }

                    if (string.IsNullOrEmpty(document.Partner.Id))
                    {
                        validationResults.Add(GermanyValidation._GetHeaderError($"Partner.Id must be set"));
                    }

                    if (string.IsNullOrEmpty(document.Partner.Caption))
                    {
                        validationResults.Add(GermanyValidation._GetHeaderError($"Partner.Caption must be set"));
                    }

                    if (string.IsNullOrEmpty(document.Partner.PostalCode))
                    {
                        validationResults.Add(GermanyValidation._GetHeaderError($"Partner.PostalCode must be set"));
                    }

                    // PartnerClassification must be a key of SupportedBuyerTypeMapping; the error
                    // message lists the mapping's entries.
                    if (document.Partner.PartnerClassification == null || !GermanyValidation.SupportedBuyerTypeMapping.ContainsKey(document.Partner.PartnerClassification))
                    {
                        validationResults.Add(GermanyValidation._GetHeaderError($"{nameof(document.Partner)}.{nameof(document.Partner.PartnerClassification)} must be of type '{string.Join(", ", GermanyValidation.SupportedBuyerTypeMapping)}'."));
                    }
                }

                // Longer notes produce a warning, not an error; this method does not shorten them.
                if (document.Notes?.Length > 255)
                {
                    validationResults.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, "Notes will be shorten (maxlength = 255)"));
                }

                // VAT rates are checked against the book date. For a cancellation with a
                // reference, the referenced document's book date is used instead, so the rate
                // valid on that earlier date applies.
                var dateToValidate = document.BookDate.DateTime;

                if (document.CancellationDocument && document.DocumentReference != null)
                {
                    dateToValidate = document.DocumentReference.DocumentBookDate.DateTime;
                }

                if (document.Payments != null)
                {
                    foreach (var payment in document.Payments)
                    {
                        // Payment captions must be 1 to 60 characters long.
                        if (string.IsNullOrEmpty(payment.Caption) || payment.Caption.Length > 60)
                        {
                            validationResults.Add(GermanyValidation._GetPaymentError("Payment caption must be at least 1 and max 60 characters long.", payment.Caption, payment.Amount));
                        }

                        if (string.IsNullOrEmpty(payment.CurrencyIsoCode))
                        {
                            validationResults.Add(GermanyValidation._GetPaymentError("CurrencyIsoCode in payment row must be set", payment.Caption, payment.Amount));
                        }
                        else if (!payment.CurrencyIsoCode.IsValidCurrencyCode())
                        {
                            validationResults.Add(GermanyValidation._GetPaymentError("CurrencyIsoCode is not valid", payment.Caption, payment.Amount));
                        }

                        // A payment with VatIdentification must also carry VatPercent and
                        // TaxValue; only the first missing one is reported.
                        if (payment.VatIdentification != null)
                        {
                            if (payment.VatPercent == null)
                            {
                                validationResults.Add(GermanyValidation._GetPaymentError("When setting VatIdentification property VatPercent must also be set.", payment.Caption, payment.Amount));
                            }
                            else if (payment.TaxValue == null)
                            {
                                validationResults.Add(GermanyValidation._GetPaymentError("When setting VatIdentification property TaxValue must also be set.", payment.Caption, payment.Amount));
                            }
                            else if (GermanyValidation.SupportedVatDefinitions.Count(c => c.VatIdentification == payment.VatIdentification.Value) > 0)
                            {
                                // Definitions for the id are narrowed to those whose validity
                                // window covers dateToValidate, compared by calendar day.
                                var supportedVat = GermanyValidation.SupportedVatDefinitions.Where(f => f.VatIdentification == payment.VatIdentification && dateToValidate.Date >= f.ValidFrom.Date && dateToValidate.Date <= f.ValidTo.Date).ToList();

                                if (supportedVat.Count > 0)
                                {
                                    // A match needs both VatPercent and VatPercent2 equal to one
                                    // valid definition, unless every valid definition skips the
                                    // percentage check.
                                    if (!supportedVat.All(v => v.SkipVatPercentageValidation) && !supportedVat.Any(v => v.VatPercent == payment.VatPercent && v.VatPercent2 == payment.VatPercent2))
                                    {
                                        validationResults.Add(
                                                              GermanyValidation._GetPaymentError($"VatIdentification with number {payment.VatIdentification.Value} has incorrect percentage of {payment.VatPercent.Value}. Correct percentage are {string.Join(",", supportedVat.Select(d => d.ToString()))}", payment.Caption, payment.Amount));
                                    }
                                }
                                else
                                {
                                    validationResults.Add(GermanyValidation._GetPaymentError($"Vat identification with number {payment.VatIdentification.Value} and percentage {payment.VatPercent.Value:0.00} is not supported at date {dateToValidate}.", payment.Caption, payment.Amount));
                                }
                            }
                            else
                            {
                                validationResults.Add(GermanyValidation._GetPaymentError($"Vat identification with number {payment.VatIdentification} is not supported.", payment.Caption, payment.Amount));
                            }
                        }
                        else if (payment.PaymentType != null && GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.ContainsKey(payment.PaymentType.Value))
                        {
                            // These payment types are booked into a VAT bucket in _GetTseReceipt,
                            // so they must name one.
                            validationResults.Add(GermanyValidation._GetPaymentError($"When using payment type {payment.PaymentType} you must set {nameof(payment.VatIdentification)}.", payment.Caption, payment.Amount));
                        }
                    }
                }

                if (document.DocumentReference != null)
                {
                    // Only delayed references are validated; any other reference type is reported
                    // as ignored.
                    if (document.DocumentReference.ReferenceType == ReferenceType.Delayed)
                    {
                        if (string.IsNullOrEmpty(document.DocumentReference.DocumentId))
                        {
                            validationResults.Add(GermanyValidation._GetHeaderError($"{nameof(document.DocumentReference)}.{nameof(document.DocumentReference.DocumentId)} must be set for a {ReferenceType.Delayed}."));
                        }

                        if (document.DocumentReference.DocumentBookDate.Equals(Activator.CreateInstance(document.DocumentReference.DocumentBookDate.GetType())))
                        {
                            validationResults.Add(GermanyValidation._GetHeaderError($"{nameof(document.DocumentReference)}.{nameof(document.DocumentReference.DocumentBookDate)} must be set for a {ReferenceType.Delayed}."));
                        }
                    }
                    else
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header, $"{nameof(document.DocumentReference)} will be ignored because {ReferenceType.Delayed} is false.", ValidationErrorSource));
                    }
                }

                // Positions of internal transactions are not validated.
                if (document.DocumentType != DocumentType.InternalTransaction)
                {
                    foreach (var position in document.Positions)
                    {
                        GermanyValidation.ValidatePosition(validationResults, position);
                    }
                }
            }
            else
            {
                _ = document.Positions;
            }
        }

        return validationResults;
    }

    /// <inheritdoc />
    protected override bool CloudArchiveEnabled(ClientConfigurationGermany clientConfiguration)
    {
        // Archiving counts as enabled through the flag or through the mere presence of a cloud
        // store configuration.
        return clientConfiguration.CloudArchive || clientConfiguration.TaxonomyCloudStoreConfiguration != null;
    }

    /// <summary>
    ///     Returns an empty fiscal response
    /// </summary>
    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        // The response has number 0 and empty texts, filled only with register id, serial and
        // certificate from the configuration.
        return _GetFiscalResponseGermany();
    }

    #endregion

    #region Private Methods

    /// <summary>
    ///     Stores the or cancel document.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="resignProcess">If true called within resignDocuments process.</param>
    /// <param name="cancelDocument">if set to <c>true</c> [cancel document].</param>
    /// <param name="tseSignFunction">The tse sign function.</param>
    /// <param name="tryReplaceTse">Test if a tse replacement is required and perform it.</param>
    /// <returns>FiscalDocumentResponse.</returns>
    /// <exception cref="ArgumentOutOfRangeException">
    ///     UniqueClientId doesn't match internal clientId!
    ///     or
    ///     Document type of startDocument must be NullReceipt.
    /// </exception>
    private FiscalResponse _StoreOrCancelDocument(Document document, bool resignProcess, bool cancelDocument, Func<Document, FiscalResponse> tseSignFunction, bool tryReplaceTse = true)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // document.FiscalClient must be set. Queued documents get it assigned in
        // _processOfflineTseStorage before they come back here.
        if (document.FiscalClient.UniqueClientId != Client.UniqueClientId)
        {
            throw new ArgumentOutOfRangeException(nameof(document.FiscalClient.UniqueClientId),"UniqueClientId doesn't match internal clientId!");
        }

        // -99 marks a document without a TSE transaction, which is started further down. Closings
        // are exempt because they start no transaction.
        if (document.FiscalDocumentNumber < 0 && document.DocumentType != DocumentType.EndOfDay && document.FiscalDocumentNumber != -99)
        {
            throw new ArgumentException("FiscalDocumentNumber must be greater 0, you have to call CreateDocument before using StoreDocument.");
        }

        if (document.FiscalDocumentRevision < 0 && document.DocumentType != DocumentType.EndOfDay && document.FiscalDocumentNumber != -99)
        {
            throw new ArgumentException("FiscalDocumentRevision must be greater 0, you have to call CreateDocument before using StoreDocument.");
        }

        // not needed to repeat document, because TSE is expired and Fiscal Response says disconnected
        if (!resignProcess && document.DocumentType != DocumentType.EndOfDay && document.FiscalDocumentNumber != -99 && _IsCertificateExpired())
        {
            // Forcing the -99 marker sends the document through CreateDocument below, which starts
            // a new transaction instead of finishing the one already on the document.
            document.FiscalDocumentNumber = -99;
            document.FiscalDocumentRevision = -99;
        }

        // We cannot test for for other types here, because of the close flag - see end of this method
        var isCloseOperation = document.DocumentType == DocumentType.EndOfDay;

        // Closings try a replacement after they are stored, at the end of this method; every other
        // type tries before. tryReplaceTse is false for the cancellations that a replacement
        // issues itself.
        if (!isCloseOperation && tryReplaceTse && !_TryPerformAutomaticTseReplacement(afterClosing: false))
        {
            return null;
        }

        FiscalResponse fiscalResponse = null;

        // Documents carrying the marker get their transaction now; CreateDocument may itself
        // attempt a replacement first.
        if (document.FiscalDocumentNumber == -99)
        {
            var createResponse = CreateDocument(document.DocumentType);

            // Null receipts and closings start no transaction (null). For other types null means the
            // TSE replacement could not run, which returns null as the check above does.
            if (createResponse == null)
            {
                if (!document.DocumentType.In(DocumentType.NullReceipt, DocumentType.EndOfDay))
                {
                    return null;
                }
            }
            else if (createResponse.FiscalisationDocumentNumber == -99)
            {
                // A -99 start means the TSE could not sign. The document is queued offline and the
                // start response becomes the result, so the ??= below skips tseSignFunction.
                _CreateDisconnectedResponseAndStoreDocument(createResponse, document, cancelDocument ? "CancelDocument" : "StoreDocument");
                fiscalResponse = createResponse;
            }
            else
            {
                // Copying number, revision and start time lets tseSignFunction finish exactly the
                // transaction that was just started.
                document.FiscalDocumentNumber = createResponse.FiscalisationDocumentNumber;
                document.FiscalDocumentRevision = FiscalResponseGermany.FiscalDocumentRevision(createResponse);
                document.FiscalDocumentStartTime = createResponse.FiscalDocumentStartTime;
            }
        }

        // No further processing is required for null receipts
        if (document.DocumentType == DocumentType.NullReceipt)
        {
            // Null receipts end here, without signing or taxonomy storage; the result is whatever
            // response the document already carries.
            return document.FiscalResponse;
        }

        // Performance counters are keyed per client and per document GUID; they are written and
        // cleared near the end of this method.
        var csStorageKey = FiscalModulePerformanceInfo.GetClientPerformanceCounter(Client.UniqueClientId, "StoreDocument.Germany");
        PerformanceCounter.StartPerformanceCounter(csStorageKey, document.DocumentGuid.ToString());

        fiscalResponse ??= tseSignFunction(document);

        PerformanceCounter.SetPerformanceCount(csStorageKey, "signature");

        // A -99 from finishing also queues the document offline and rewrites the response into the
        // disconnected form.
        if (fiscalResponse != null && fiscalResponse.FiscalisationDocumentNumber == -99)
        {
            fiscalResponse = _CreateDisconnectedResponseAndStoreDocument(fiscalResponse, document, cancelDocument ? "CancelDocument" : "StoreDocument");
        }

        var errors = new List<DocumentValidationError>();
        if (!document.DocumentType.In(DocumentType.EndOfDay))
        {
            // Signature fields are checked for every signed type. A failure throws before storage,
            // so the document is neither stored nor given the response.
            GermanyValidation.ValidateTseSecurity(errors, fiscalResponse);
        }

        if (errors.Count > 0)
        {
            FiscalModuleManagement.LogErrorList(_logger, errors, "ValidateTseSecurity");

            throw new InvalidOperationException("Critical error after signing. Not all necessary properties of FiscalResponse set.");
        }

        document.FiscalResponse = fiscalResponse;

        // Skip storage when re-signing a queued offline document
        if (!resignProcess)
        {
            // Re-signing a queued document skips this whole block: it is not stored again, and
            // closing tasks do not run. For closings, a foreground self test is run first when
            // SelfTestRequired(3600) reports one is due.
            var selfTestRequired = false;
            if (document.DocumentType == DocumentType.EndOfDay)
            {
                selfTestRequired = _tse.SelfTestRequired(3600);
                if (selfTestRequired)
                {
                    _tse.RunSelfTest(GetUniqueCashRegisterId(), true);
                }
            }

            // The generator returns the number of the closing the document belongs to; closings
            // use it to file their tar.
            var currentCashPointClosingNumber = _taxonomyGenerator.StoreDocument(document, cancelDocument, GetUniqueCashRegisterId());

            if (document.DocumentType == DocumentType.EndOfDay)
            {
                try
                {
                    // Tar export at closing applies only when there is an archive target (a cloud
                    // store or the cloud environment) and the TSE reports ExportTarAtClosing.
                    if (_taxonomyCloudStore != null || FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
                    {
                        if (_tse.ExportTarAtClosing)
                        {
                            //We want to export tar after each eod, but since we still have to close the transactions, we just export on disconnected or connected warning, otherwise we wait for a new documeht or a self test.
                            if (_tse.Status == TseStatus.Disconnected || _tse.Status == TseStatus.ConnectedWarning)
                            {
                                _ExportTarAndArchive(currentCashPointClosingNumber, true, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Export errors do not fail the closing; the document is already stored at
                    // this point.
                    _logger.LogWarning(e, "Error exporting tar at closing, trying again at next closing.");
                }

                // The background self test runs only when no foreground self test ran for this
                // closing.
                if (!selfTestRequired)
                {
                    _tse.RunBackgroundSelfTest();
                }
            }
        }

        PerformanceCounter.SetPerformanceCount(csStorageKey, "storage");

        // After a connected signing, up to 7 queued offline documents of the same serial are
        // re-signed, oldest first. Re-signing runs skip this step, so _processOfflineTseStorage
        // does not call itself recursively.
        if (fiscalResponse != null && fiscalResponse.Signature != "Tse not connected." && !resignProcess)
        {
            _processOfflineTseStorage(FiscalResponseGermany.TseSerial(fiscalResponse), 7);
        }

        // Handle tse warning
        try
        {
            // Warning messages need the CloudArchiveDE access license, and any error inside this
            // block only becomes a log warning.
            if (Client.HasAccessLicense("CloudArchiveDE"))
            {
                var tseWarning = _getTseWarningFile();

                if (tseWarning == null)
                {
                    tseWarning = new TseWarning();
                }

                if (fiscalResponse != null)
                {
                    // The first connection error records the time. When errors still occur more
                    // than 24 hours later, one failure message is sent and marked as sent in the
                    // warning file, so it goes out once per outage.
                    if (fiscalResponse.ErrorDescription == "Tse connection error.")
                    {
                        if (tseWarning.TseFailureDateTime == null)
                        {
                            tseWarning.TseFailureDateTime = DateTime.Now;
                            tseWarning.TseFailureInformationSent = false;
                            _setTseWarning(tseWarning);
                        }
                        else if (tseWarning.TseFailureDateTime.Value.AddHours(24) < DateTime.Now && !tseWarning.TseFailureInformationSent)
                        {
                            var callData = new CloudFunctionCall
                            {
                                FunctionRelativeUrl = $"information/message/{Client.UniqueClientId}",
                                Method = Method.POST,
                                Parameters = new List<CloudFunctionCallParameter> { new("contactType", "1", ParameterType.QueryString) }
                            };

                            var msg = new MessageApiModel
                            {
                                MessageTypeName = nameof(TseFailureWarningMessage),
                                Parameter = new[]
                                {
                                    Client.StoreNumber,
                                    Client.TerminalNumber,
                                    _tse.TseSerial,
                                    tseWarning.TseFailureDateTime.Value.ToString("F")
                                }
                            };

                            callData.Body = JsonConvert.SerializeObject(msg);

                            CallBufferedCloudFunction(callData);

                            tseWarning.TseFailureInformationSent = true;
                            _setTseWarning(tseWarning);
                        }
                    }
                    else
                    {
                        // Any response without the connection error ends the outage. The time is
                        // cleared, and a recovery message is sent only if a failure message had
                        // gone out.
                        if (tseWarning.TseFailureDateTime != null)
                        {
                            tseWarning.TseFailureDateTime = null;

                            if (tseWarning.TseFailureInformationSent)
                            {
                                var callData = new CloudFunctionCall
                                {
                                    FunctionRelativeUrl = $"information/message/{Client.UniqueClientId}",
                                    Method = Method.POST,
                                    Parameters = new List<CloudFunctionCallParameter> { new("contactType", "1", ParameterType.QueryString) }
                                };

                                var msg = new MessageApiModel
                                {
                                    MessageTypeName = nameof(TseFailureRecoveredMessage),
                                    Parameter = new[] { Client.StoreNumber, Client.TerminalNumber, _tse.TseSerial }
                                };

                                callData.Body = JsonConvert.SerializeObject(msg);

                                CallBufferedCloudFunction(callData);
                            }

                            tseWarning.TseFailureInformationSent = false;
                            _setTseWarning(tseWarning);
                        }
                    }
                }

                //Handle Certificate Lifespan warnings
                if (_tse.TseCertificateDate != null)
                {
                    // Once within 60 days of TseCertificateDate, the lifespan warning is sent, and
                    // again at most every 5 days. With 45 days left and the last warning 6 days
                    // ago, a new one goes out.
                    if (_tse.TseCertificateDate.Value.AddDays(-60) < DateTime.Now)
                    {
                        if (tseWarning.CertificateLifespanWarningSent == null || tseWarning.CertificateLifespanWarningSent.Value.AddDays(5) < DateTime.Now)
                        {
                            var callData = new CloudFunctionCall
                            {
                                FunctionRelativeUrl = $"information/message/{Client.UniqueClientId}",
                                Method = Method.POST,
                                Parameters = new List<CloudFunctionCallParameter> { new("contactType", "1", ParameterType.QueryString) }
                            };

                            var msg = new MessageApiModel
                            {
                                MessageTypeName = nameof(TseCertificateLifespanWarningMessage),
                                Parameter = new[]
                                {
                                    Client.StoreNumber,
                                    Client.TerminalNumber,
                                    _tse.TseSerial,
                                    _tse.TseCertificateDate.Value.ToString("F")
                                }
                            };

                            callData.Body = JsonConvert.SerializeObject(msg);

                            CallBufferedCloudFunction(callData);

                            tseWarning.CertificateLifespanWarningSent = DateTime.Now;
                            _setTseWarning(tseWarning);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            this._logger.LogWarning(e, "Error at sending tse warning messages.");
        }

        // Send monitoring data
        PerformanceCounter.SetPerformanceCount(csStorageKey, "cloudWarning");
        var trace = PerformanceCounter.GetTraceLog(csStorageKey);

        WritePerformanceTrace(csStorageKey);

        // Cleared after the trace was written, so the next document of this client starts with a
        // fresh counter.
        PerformanceCounter.ClearPerformanceCounter(csStorageKey, false);

        // Closings replace the TSE only now, after the closing is stored, with afterClosing true
        // so that a pending replacement may run.
        if (isCloseOperation && tryReplaceTse)
        {
            _TryPerformAutomaticTseReplacement(afterClosing: true);
        }

        return fiscalResponse;
    }

    /// <summary>
    ///     Cancels the document.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <param name="resignProcess">If true called within resignDocuments process.</param>
    /// <param name="tryReplaceTse">The try replace TSE</param>
    /// <returns>FiscalDocumentResponse.</returns>
    /// <exception cref="ArgumentNullException">startDocument</exception>
    /// <exception cref="ArgumentOutOfRangeException">
    ///     UniqueClientId doesn't match internal clientId!
    ///     or document type,
    ///     only receipt document type can be undone
    /// </exception>
    private FiscalResponse _CancelDocument(Document document, bool resignProcess, bool tryReplaceTse = true)
    {
        return _StoreOrCancelDocument(document, resignProcess, true, innerDocument =>
                                      {
                                          // A cancellation is signed as AvBelegabbruch with all
                                          // amounts zero, whatever the document contained.
                                          var storeReceipt = new TseReceipt(innerDocument.FiscalDocumentNumber,
                                                                            innerDocument.FiscalDocumentRevision,
                                                                            TransactionType.AvBelegabbruch, 0, 0, 0, 0, 0);

                                          // These types have no TSE transaction to abort, so the
                                          // response already on the document is returned
                                          // unchanged, which may be null.
                                          if (innerDocument.DocumentType
                                                     .In(DocumentType.EndOfDay, DocumentType.InternalTransaction, DocumentType.StartOfDay))
                                          {
                                              return innerDocument.FiscalResponse;
                                          }

                                          // Every remaining type must carry the start time copied
                                          // from CreateDocument.
                                          if (!innerDocument.FiscalDocumentStartTime.HasValue)
                                          {
                                              throw new InvalidOperationException("FiscalDocumentStartTime must be set.");
                                          }

                                          // Receipts, pay-ins, pay-outs, money transfers and
                                          // long-term orders finish their open transaction with
                                          // the zero receipt; any other type throws.
                                          if (innerDocument.DocumentType
                                                           .In(DocumentType.Receipt, DocumentType.PayIn, DocumentType.PayOut, DocumentType.MoneyTransfer))
                                          {
                                              var finishResponse = _tse.FinishTransaction(Client.UniqueClientId, storeReceipt, innerDocument.FiscalDocumentStartTime.Value);
                                              return _GetFiscalResponseGermany(finishResponse, innerDocument.FiscalDocumentStartTime.Value, document.TaxPositions);
                                          }

                                          if (innerDocument.DocumentType == DocumentType.LongTermOrder)
                                          {
                                              var finishResponse = _tse.FinishTransaction(Client.UniqueClientId, storeReceipt, innerDocument.FiscalDocumentStartTime.Value);
                                              return _GetFiscalResponseGermany(finishResponse, innerDocument.FiscalDocumentStartTime.Value, document.TaxPositions);
                                          }

                                          throw new NotImplementedException("only document type 'Receipt', 'PayIn', 'PayOut', 'EndOfDay', 'NullReceipt' and 'Order' implemented so far");
                                      }, tryReplaceTse
                                     );
    }

    /// <summary>
    ///     Fiscalizes the document.
    /// </summary>
    /// <param name="document">Document to process.</param>
    /// <param name="resignProcess">If true called within resignDocuments process.</param>
    /// <returns>Fiscalisation response</returns>
    /// <exception cref="ArgumentNullException">startDocument</exception>
    /// <exception cref="ArgumentOutOfRangeException">
    ///     UniqueClientId doesn't match internal clientId!
    ///     or
    ///     Document type of startDocument must be NullReceipt.
    /// </exception>
    private FiscalResponse _StoreDocument(Document document, bool resignProcess)
    {
        return _StoreOrCancelDocument(document, resignProcess, false, innerDocument =>
                                      {
                                          // Closings and starts of day have no TSE transaction. A
                                          // missing response is replaced by an empty one, so the
                                          // signature check and storage see an object.
                                          if (innerDocument.DocumentType.In(DocumentType.EndOfDay, DocumentType.StartOfDay))
                                          {
                                              return innerDocument.FiscalResponse ?? _GetFiscalResponseGermany();
                                          }

                                          if (!innerDocument.FiscalDocumentStartTime.HasValue)
                                          {
                                              throw new InvalidOperationException("FiscalDocumentStartTime must be set.");
                                          }

                                          if (innerDocument.DocumentType.In(DocumentType.InternalTransaction))
                                          {
                                              // Internal transactions are signed as an
                                              // other-transaction of kind "AVSonstige", without
                                              // amounts.
                                              var internalTransactionTseReceipt = new TseOtherTransaction(document.FiscalDocumentNumber, document.FiscalDocumentRevision, "AVSonstige");
                                              var finishResponse = _tse.FinishTransaction(Client.UniqueClientId, internalTransactionTseReceipt, innerDocument.FiscalDocumentStartTime.Value);

                                              return _GetFiscalResponseGermany(finishResponse, innerDocument.FiscalDocumentStartTime.Value, document.TaxPositions);
                                          }

                                          // Training documents of any type are signed with a
                                          // receipt, which _GetTseTransactionType marks as
                                          // AvTraining.
                                          if (innerDocument.DocumentType.In(DocumentType.Receipt, DocumentType.PayIn, DocumentType.PayOut, DocumentType.MoneyTransfer, DocumentType.InternalTransaction) || document.IsTraining)
                                          {
                                              var finishResponse = _tse.FinishTransaction(Client.UniqueClientId, _GetTseReceipt(innerDocument), innerDocument.FiscalDocumentStartTime.Value);
                                              return _GetFiscalResponseGermany(finishResponse, innerDocument.FiscalDocumentStartTime.Value, document.TaxPositions);
                                          }

                                          // Long-term orders are signed with their item lines, not
                                          // with VAT totals.
                                          if (innerDocument.DocumentType == DocumentType.LongTermOrder)
                                          {
                                              var finishResponse = _tse.FinishTransaction(Client.UniqueClientId, _GetTseOrder(innerDocument), innerDocument.FiscalDocumentStartTime.Value);
                                              return _GetFiscalResponseGermany(finishResponse, innerDocument.FiscalDocumentStartTime.Value, document.TaxPositions);
                                          }

                                          throw new NotImplementedException("Only document type 'Receipt', 'PayIn', 'PayOut', 'EndOfDay', 'NullReceipt' and 'LongTermOrder' implemented so far");
                                      }, true
                                     );
    }

    /// <summary>
    ///     Creates the disconnected response and store document to offline cash point closing.
    /// </summary>
    /// <param name="fiscalResponse">The fiscal response.</param>
    /// <param name="document">The document.</param>
    /// <param name="commandType">Type of the command.</param>
    /// <returns>Disconnected fiscal response</returns>
    /// <exception cref="ArgumentNullException">
    ///     document
    ///     or
    ///     fiscalResponse
    ///     or
    ///     commandType
    /// </exception>
    private FiscalResponse _CreateDisconnectedResponseAndStoreDocument(FiscalResponse fiscalResponse, Document document, string commandType)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        if (fiscalResponse == null)
        {
            throw new ArgumentNullException(nameof(fiscalResponse));
        }

        if (string.IsNullOrEmpty(commandType))
        {
            throw new ArgumentNullException(nameof(commandType));
        }

        // CommandType is "StoreDocument" or "CancelDocument", and _processOfflineTseStorage
        // dispatches on exactly these names through nameof.
        var tseDocumentStorage = new OfflineTseDocumentStorage
        {
            CommandType = commandType,
            Document = document
        };

        // Queued under the serial the response reports; in the cloud environment nothing is
        // written.
        _addOfflineTseStorage(FiscalResponseGermany.TseSerial(fiscalResponse), tseDocumentStorage);

        // The response is rewritten in place: the fixed text "Tse not connected." marks it, and
        // the number 0 replaces the -99 the TSE returned.
        fiscalResponse.Signature = "Tse not connected.";
        fiscalResponse.PrintMessage = "Tse not connected.";
        fiscalResponse.FiscalisationDocumentNumber = 0;

        // Each protected field is overwritten when present and added otherwise, so the response
        // ends up with signature counter, process type, certificate, start time and end time.
        if (fiscalResponse.AdditionalFieldsProtected.ContainsKey("TseSignatureCounter"))
        {
            fiscalResponse.AdditionalFieldsProtected["TseSignatureCounter"] = 0L;
        }
        else
        {
            fiscalResponse.AdditionalFieldsProtected.Add("TseSignatureCounter", 0);
        }

        if (fiscalResponse.AdditionalFieldsProtected.ContainsKey("ProcessType"))
        {
            fiscalResponse.AdditionalFieldsProtected["ProcessType"] = TseBase.GetProcessType(document.DocumentType);
        }
        else
        {
            fiscalResponse.AdditionalFieldsProtected.Add("ProcessType", TseBase.GetProcessType(document.DocumentType));
        }

        if (fiscalResponse.AdditionalFieldsProtected.ContainsKey("TseCertificate"))
        {
            fiscalResponse.AdditionalFieldsProtected["TseCertificate"] = "Tse not connected.";
        }
        else
        {
            fiscalResponse.AdditionalFieldsProtected.Add("TseCertificate", "Tse not connected.");
        }

        if (fiscalResponse.AdditionalFieldsProtected.ContainsKey("TransactionStartTime"))
        {
            fiscalResponse.AdditionalFieldsProtected["TransactionStartTime"] = fiscalResponse.FiscalDocumentStartTime;
        }
        else
        {
            fiscalResponse.AdditionalFieldsProtected.Add("TransactionStartTime", fiscalResponse.FiscalDocumentStartTime);
        }

        // The end time is the current Unix time in seconds.
        if (fiscalResponse.AdditionalFieldsProtected.ContainsKey("TransactionEndTime"))
        {
            fiscalResponse.AdditionalFieldsProtected["TransactionEndTime"] = DateTimeOffset.Now.ToUnixTimeSeconds();
        }
        else
        {
            fiscalResponse.AdditionalFieldsProtected.Add("TransactionEndTime", DateTimeOffset.Now.ToUnixTimeSeconds());
        }

        return fiscalResponse;
    }

    /// <summary>
    ///     Archives the tar.
    /// </summary>
    /// <param name="deleteData">if set to <c>true</c> [delete data].</param>
    /// <param name="archiveData">if set to <c>true</c> the tar file is archived.</param>
    private void _ExportTarAndArchiveLastData(bool deleteData = false, bool archiveData = true)
    {
        // Errors are only logged, so the automatic replacement goes on even when the old TSE
        // cannot be exported.
        try
        {
            var currentCashPointClosingNumber = _taxonomyFileStore.GetOpenCashPointClosingNumber(Client.UniqueClientId);
            _ExportTarAndArchive(currentCashPointClosingNumber, deleteData, archiveData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "_ExportTarAndArchiveLastData");
        }
    }

    /// <summary>
    ///     Exports the tar and archives it.
    /// </summary>
    /// <param name="cashPointClosingNumber">The cash point closing number.</param>
    /// <param name="deleteData">if set to <c>true</c> [delete data].</param>
    private void _ExportTarAndArchive(int cashPointClosingNumber, bool deleteData = false, bool archiveData = true)
    {
        // Locally, the tar goes through a temp file in the client storage folder. In the cloud, it
        // is written straight into the store.
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Local)
        {
            var clientStoragePath = GetClientStoragePath();
            // A GUID prefix keeps each temp file name distinct.
            var tempFileName = Path.Combine(clientStoragePath, $"{Guid.NewGuid()}_{DateTime.Now.ToString("yyyyMMddhhmmss")}.tartemp");

            // Ensure the storage directory exists
            if (!Directory.Exists(Path.GetDirectoryName(tempFileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(tempFileName));

            // ReadWrite access lets the stores read back the same stream that received the tar.
            using var outputStream = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite);
            var currentTransactionNumber = _tse.ExportFullTar(outputStream, null);
            // Flush(true) pushes the tar to disk before CommitTarExport, so the committed TSE data
            // has a file copy even if archiving below fails.
            outputStream.Flush(true);
            _tse.CommitTarExport(currentTransactionNumber, deleteData);
            _DEVLog(_logger, "Export Tar " + tempFileName, null);

            // The same stream is handed to the local store and, when configured, to the cloud
            // archive.
            if (archiveData)
            {
                _taxonomyFileStore.StoreTseTar(Client.UniqueClientId, cashPointClosingNumber, _tse.TseSerial, outputStream, _tse.TseImplementationType, _tse.TseImplementationVersion);
                _taxonomyCloudStore?.StoreTseTar(Client.UniqueClientId, cashPointClosingNumber, _tse.TseSerial, outputStream, _tse.TseImplementationType, _tse.TseImplementationVersion);
            }

            outputStream.Close();

            // Without archiving, the temp file is the only copy and remains in the client storage
            // folder.
            if (archiveData)
            {
                File.Delete(tempFileName);
            }
            else
            {
                _logger.LogInformation("Tar file backupd to '" + tempFileName + "'");
            }
        }
        else if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud & archiveData)
        {
            Guid currentTransactionNumber;
            using (var outputStream = _taxonomyFileStore.StoreTseTarGetStream(Client.UniqueClientId, cashPointClosingNumber, _tse.TseSerial, _tse.TseImplementationType, _tse.TseImplementationVersion))
            {
                currentTransactionNumber = _tse.ExportFullTar(outputStream, null);
                outputStream.Flush();
            }

            _tse.CommitTarExport(currentTransactionNumber, deleteData);
        }
        else
        {
            // Reached in the cloud environment without archiving, and in any other environment.
            throw new ArgumentException("Archive data must be true for cloud environment.");
        }
    }

    /// <summary>
    ///     Tries the perform automatic TSE replacement if required.
    /// </summary>
    /// <param name="afterClosing"></param>
    /// <returns>True if no replacement attempted or if replacement ended successfully.</returns>
    private bool _TryPerformAutomaticTseReplacement(bool afterClosing)
    {
        // Without cloud credentials and a CloudArchive access license, automatic replacement is
        // off entirely and true is returned.
        if (!_CanSaveEventLog(out _))
        {
            return true;
        }

        //We have the state None in case of no replacement. So in this case ReplaceTseAfterClosing
        //will always stay false from that time on
        var previousEodStatus = _CheckIfEodIsNeeded();

        //The next two steps can decide, that our state might escalate to ImmediateReplacement
        CheckCertificateValidityForReplacement();

        // A forced replacement counts as pending and is postponed while a closing is still needed.
        var forceReplace = _DetermineIfIsForceReplace();

        // Postponing returns before ShouldForceReplaceTse is cleared, so the force request stays
        // in effect for the next call.
        if (forceReplace && previousEodStatus)
        {
            _LogTseEvent(LogLevels.Warning, LogTypes.TseReplacementPostponed, "EoD is needed to proceed with Tse replace");
            return true;
        }

        //Force replace should be resettet once the flag is changed - next replacement may be desired
        //(Otherwise the force replace should be on all documents until we change the flag)
        ClientConfiguration.ShouldForceReplaceTse = false;

        //If our replacementState probes to be None - there also is no need to explicitely set
        //ReplaceTseAfterClosing to false. This will ensure, that we always are in a state not to replace
        //from the beginning
        if (_tseReplacementRequired == TseReplacementState.None)
        {
            // True means nothing blocks the caller, not that a replacement took place.
            return true;
        }

        //Pending Replacement: may replace at the next closing at the latest
        //This already means, that we do not have an EoD need - therefore we can also just replace at the plainDocument (afterClosing = false)
        var allowReplaceAfterClosing = afterClosing || !previousEodStatus;
        // A pending replacement runs after a closing or when no closing is outstanding; otherwise
        // the document goes on with the old TSE.
        if (_tseReplacementRequired == TseReplacementState.PendingReplacement && !allowReplaceAfterClosing)
        {
            return true;
        }

        // A Swissbit hardware replacement needs a further device attached. Missing hardware stops
        // documents for an immediate replacement, but not for a pending one.
        if (!_CheckIfHardwareExists())
        {
            if (_tseReplacementRequired == TseReplacementState.ImmediateReplacement)
            {
                throw new Exception("Please plug hardware device for replacement");
            }

            return true;
        }

        var locked = false;

        // Non-blocking try-enter: if another replacement holds the lock, this attempt is skipped.
        Monitor.TryEnter(_changeTseLock, 0, ref locked);

        // Another thread is replacing. False makes CreateDocument and storing return null rather
        // than sign with a TSE that is being swapped.
        if (!locked)
        {
            _logger.LogInformation("Automatic TSE replacement already in progress, skipping.");
            return false;
        }

        var oldTseDriver = ClientConfiguration.PrimaryTse.TseDriver;
        var newTseDriver = ClientConfiguration.ReplaceTse.TseDriver;

        try
        {
            // Open transactions on the old TSE are aborted first, with tryReplaceTse false so the
            // cancellations do not start another replacement. They pass
            // _CheckIfTseReplaceIsInProgress because this thread holds the lock.
            if (_ShouldCancelOpenTransactionsForTseReplace(out var shouldContinueReplace))
            {
                _CancelOpenTransactionsInternal(false);
            }

            // The check may defer the replacement: a pending one with open transactions and more
            // than a week of certificate left waits.
            if (!shouldContinueReplace)
            {
                return true;
            }

            //Try initialise old TSE first
            var oldTseInitialisation = _TryInitializeTse();
            _DEVLog(_logger, $"Old Tse initialisation {oldTseInitialisation}", new List<object> { _tse, ClientConfiguration });

            _logger.LogInformation($"Starting automatic TSE replacement (state: {_tseReplacementRequired}, afterClosing: {afterClosing}).");
            _LogTseEvent(LogLevels.Success, LogTypes.TseReplacementStarted, $"Start tse replacement from {oldTseDriver} to {newTseDriver}");

            var oldTse = _tse;
            var oldReplaceTse = ClientConfiguration.ReplaceTse;
            _DEVLog(_logger, "Start replace", new List<object> { oldTse, oldReplaceTse, ClientConfiguration });

            // The old TSE's memory is archived before anything changes; errors there are logged
            // and do not stop the swap.
            _ExportTarAndArchiveLastData(archiveData: true);

            // The provisioned configuration stands in ReplaceTse only during the swap;
            // _UpdateConfigurationAfterReplacement puts oldReplaceTse back.
            ClientConfiguration.ReplaceTse = _ProvisionReplaceTse();
            _DEVLog(_logger, "After Provision", new List<object> { ClientConfiguration });

            // For Swissbit hardware this selects the new device and initializes it if fresh,
            // writing its id back into ReplaceTse. For other drivers it returns null.
            var localSwissbit = _HandleSwissbitHardware(ClientConfiguration.ReplaceTse, ClientConfiguration.PrimaryTse, _logger, Client.UniqueClientId, GetUniqueCashRegisterId());

            if (localSwissbit != null)
            {
                _tse = localSwissbit;
            }

            // False means a deleted Fiskaly TSE is not re-provisioned during replacement.
            _LoadTse(ClientConfiguration.ReplaceTse, false);
            _DEVLog(_logger, "Load Tse", new List<object> { _tse, ClientConfiguration });

            // Queued offline documents are moved under the new serial.
            _MoveOfflineFolder(Tse.TseSerial, GetClientStoragePath()); //New tse serial
            _DEVLog(_logger, "Move offline", new List<object> { Tse.TseSerial, GetClientStoragePath() });

            _InitializeTse(ClientConfiguration.ReplaceTse, true);
            _DEVLog(_logger, "Initialise", new List<object> { Tse, ClientConfiguration });

            // Promotes ReplaceTse to PrimaryTse and stores the configuration.
            _UpdateConfigurationAfterReplacement(oldReplaceTse);
            _DEVLog(_logger, "Update Configuration", new List<object> { ClientConfiguration });

            //Ensure the new TseData is uploaded to the Cloud if required - since the replacement wont store it, if the client is registered as existing in the cloud at boot time
            //- this may never be the case for Tse replacement on live systems
            _UploadTseDataAfterInitialisation(ClientConfiguration, true);
            _DEVLog(_logger, "Upload Tse Data", new List<object> { ClientConfiguration });

            // Cleared only after every step succeeded. On an error the state stays, and the next
            // document or closing tries again.
            _tseReplacementRequired = TseReplacementState.None;

            _LogTseEvent(LogLevels.Success, LogTypes.TseReplaced, $"Tse replacement finished successfully from {oldTseDriver} to {newTseDriver}");
            // The old device releases this client. The result and error text are not used and do
            // not change the outcome.
            _DecomissionTseClient(oldTse, Client.UniqueClientId, _logger, out var errorMessage);
            _logger.LogInformation("Automatic TSE replacement completed successfully.");

            return true;
        }
        catch (Exception ex)
        {
            // A failure returns false, which makes the calling document operation return null.
            _logger.LogError(ex, "Automatic TSE replacement failed. Will retry on the next document or closing.");
            _LogTseEvent(LogLevels.Warning, LogTypes.TseReplaced, $"Tse replacement from {oldTseDriver} to {newTseDriver} has error: {ex.Message}");

            return false;
        }
        finally
        {
            if (locked)
            {
                // Released on every path out of the try, including the early return when the
                // replacement is deferred.
                Monitor.Exit(_changeTseLock);
            }
        }
    }

    /// <summary>
    /// Determines if TSE should be replaced immedeatly. If ForceReplacement in CLientConfiguration is set to true.
    /// </summary>
    /// <returns></returns>
    private bool _DetermineIfIsForceReplace()
    {
        // A force request without a replacement configuration is ignored.
        if (!ClientConfiguration.ShouldForceReplaceTse || ClientConfiguration.ReplaceTse == null)
        {
            return false;
        }

        // Forcing sets the state to pending, not immediate, and overrides whatever the certificate
        // check decided.
        _tseReplacementRequired = TseReplacementState.PendingReplacement;

        return true;
    }

    /// <summary>
    /// Gets the last end of day date.
    /// </summary>
    private DateTimeOffset? _GetLastEndOfDayDateTime()
    {

        var result = FiscalStorageProvider.DocumentStorageProvider.GetLastBookDateForDocumentType(DocumentType.EndOfDay);

        return result;

    }

    /// <summary>
    ///     Tries the open or create TSE.
    /// </summary>
    /// <param name="tseConfig">The TSE configuration.</param>
    private void _LoadTse(TseConfiguration tseConfig, bool shouldProvisionOnError)
    {
        // Cloud drivers are created by CloudTseFactory with the client's test flag and proxy
        // settings.
        if (tseConfig.TseDriver == TseDriver.Fiskaly || tseConfig.TseDriver == TseDriver.SwissbitCloud || tseConfig.TseDriver == TseDriver.SwissbitCloud2)
        {
            try
            {
                _tse = CloudTseFactory.CreateCloudTse(tseConfig, Client.UniqueClientId, _logger, GetUniqueCashRegisterId(), Client.TestClient, this.CloudService?.ProxyConfiguration);
            }
            catch (TssDeletedException tsseDeletedException)
            {
                //If Tss is deleted - for the Demo client we should automatically reprovisiontss
                if (tseConfig.TseDriver == TseDriver.Fiskaly)
                {
                    // Only a deleted Fiskaly TSE is recovered, and only when
                    // shouldProvisionOnError is set; _ReProvisioningTestTse then refuses non-test
                    // clients. Without provisioning, _tse keeps its previous value.
                    _logger.LogError(tsseDeletedException, "Error on loading Fiskaly - will try to provision it");
                    if (shouldProvisionOnError)
                    {
                        _ReProvisioningTestTse();
                    }
                }
                else
                {
                    // A deleted TSE of any other cloud driver stops loading.
                    _logger.LogError(tsseDeletedException, "Error on loading TSE - it was deleted");
                    throw tsseDeletedException;
                }
            }
        }
        else if (tseConfig.TseDriver == TseDriver.Swissbit)
        {
            // Hardware is opened by the serial stored as TseId. Each named credential parameter
            // must exist, or First throws.
            _tse = new SwissbitHardware(tseConfig.TseId, _logger, Client.UniqueClientId, GetUniqueCashRegisterId(),
                                        tseConfig.TseParameter
                                                 .First(f => f.ParameterName == "adminPuk").ParameterValue,
                                        tseConfig.TseParameter.First(f => f.ParameterName == "adminPin").ParameterValue,
                                        tseConfig.TseParameter.First(f => f.ParameterName == "timeAdminPin").ParameterValue);

            // A hardware device reporting a CSP key reference is rejected for non-test clients.
            if (!String.IsNullOrEmpty((_tse as SwissbitHardware)?.TseStatus?.CspKeyReference) && !this.Client.TestClient)
                throw new InvalidOperationException("Swissbit Cloud TSE is BETA version and not for production.");

            // Version mismatches only produce log warnings.
            _CheckSwissbitTseVersion((SwissbitHardware)_tse);
        }
        else if (tseConfig.TseDriver == TseDriver.TestTse && this.Client.TestClient)
        {
            // The test TSE keeps its data under the client storage path and is accepted only for
            // test clients; any other driver throws.
            _tse = new TestTse(GetClientStoragePath(), Client.UniqueClientId, GetUniqueCashRegisterId(), _logger);
        }
        else
        {
            throw new NotImplementedException("Tse driver not yet implemented or driver only supported in test mode.");
        }
    }

    /// <summary>
    ///     Uploads the TSE data after initialisation.
    /// </summary>
    /// <param name="clientConfiguration">The client configuration.</param>
    /// <param name="isAfterReplacement">True if called initially after tse replacement - needed if tse was deleted in cloud before replace</param>
    private void _UploadTseDataAfterInitialisation(ClientConfigurationGermany clientConfiguration, bool isAfterReplacement)
    {
        // An upload needs an initialized, non-defective TSE with a serial, cloud credentials, and
        // a serial not yet listed in TseSerialStoredToCloud.
        if (_tse != null && _tse.IsInitialized && !string.IsNullOrEmpty(_tse.TseSerial) && !string.IsNullOrEmpty(CloudApiKey) && !string.IsNullOrEmpty(CloudApiSecret) && !_IsTseInformationUploaded(clientConfiguration, _tse.TseSerial) && _tse.Status != TseStatus.Defective)
        {
            var initializationDate = _tse.InitializationDate;

            // A missing initialization date, or one before the year 2000, falls back to the last
            // null receipt or first receipt date from document storage, and finally to
            // DateTimeOffset.MinValue.
            if (initializationDate == null || initializationDate.Value.Year < 2000)
            {
                initializationDate = FiscalStorageProvider.DocumentStorageProvider.GetLastNullReceiptOrFirstReceiptDateTime().Item1;
            }

            if (initializationDate == null)
            {
                initializationDate = DateTimeOffset.MinValue;
            }

            // A TSE without an id gets a fresh GUID on each upload.
            _UploadTseInformationIfNotUploaded(clientConfiguration, Client.DistributerId, Client.LicenseConsumerId, Client.UniqueClientId, _tse.BsiCertificationId,
                                               initializationDate, _tse.CertificateExpirationDate, _tse.TseSerial, _tse.Type, _tse.TseId ?? Guid.NewGuid(), isAfterReplacement);
            _SetTseVersionToCloud();
        }
    }

    /// <summary>
    ///     Checks the version of Swissbit TSE.
    /// </summary>
    /// <param name="swissbitHardware">The swissbit hardware.</param>
    private void _CheckSwissbitTseVersion(SwissbitHardware swissbitHardware)
    {
        try
        {
            var status = swissbitHardware.TseStatus;

            if (status == null)
            {
                return;
            }

            // Only the first supported hardware entry is consulted; a missing entry or
            // NoVersionCheck skips the test.
            var hwVersion = CountryProperties.SupportedHardwareVersions.FirstOrDefault();
            if (hwVersion == null || hwVersion.NoVersionCheck)
            {
                return;
            }

            if (status.TseSoftwareVersion != null && hwVersion.SupportedFirmwareVersions.Count > 0)
            {
                var versionStr = status.TseSoftwareVersion.ToString();
                // Versions are compared as strings in the full Version.ToString form.
                if (!hwVersion.SupportedFirmwareVersions.Contains(versionStr))
                {
                    _logger.LogWarning(
                        "Incompatible Swissbit TSE software version detected: {Version}. Supported versions: {SupportedVersions}",
                        versionStr, string.Join(", ", hwVersion.SupportedFirmwareVersions));
                }
            }
        }
        catch (Exception ex)
        {
            // A failing check never blocks loading the TSE.
            _logger.LogWarning(ex, "Could not verify Swissbit TSE version.");
        }
    }

    /// <summary>
    ///     Uploads the TSE information if not uploaded to cloud.
    /// </summary>
    /// <param name="config">The client configuration.</param>
    /// <param name="distributorId">The distributor id starts configuration and TSE operations.</param>
    /// <param name="organizationId">The organization id.</param>
    /// <param name="terminalId">The terminal id.</param>
    /// <param name="bsiCertificationId">The bsi certification id.</param>
    /// <param name="initializationDate">The initialization date.</param>
    /// <param name="certificateExpirationDate">The certificate expiration date.</param>
    /// <param name="serialNumber">The serial number.</param>
    /// <param name="type">The type.</param>
    /// <param name="tseId">The tse id.</param>
    /// <param name="isAfterReplacement">True if called initially after tse replacement - needed due to adding serial to tseserials at replacement</param>
    private void _UploadTseInformationIfNotUploaded(ClientConfigurationGermany config, Guid distributorId, Guid? organizationId, Guid? terminalId, string bsiCertificationId, DateTimeOffset? initializationDate, DateTimeOffset? certificateExpirationDate, string serialNumber, TseType? type, Guid? tseId, bool isAfterReplacement)
    {
        if (!_IsTseInformationUploaded(config, serialNumber))
        {
            // The upload goes through the buffered cloud call, and the serial is recorded as soon
            // as the call is queued, not when the cloud confirms it.
            _UploadTseInformation(distributorId, organizationId, terminalId, bsiCertificationId, initializationDate, certificateExpirationDate, serialNumber, type, tseId);
            //If it is initial upload (or a failed upload resulting in empty string) we want to set the serial
            //If it is NOT initial upload but afterReplacement - we set the serial (because old one may be inside the string as well - false positive)
            //Otherwise we are adding to the existing upload serial string
            if (string.IsNullOrEmpty(config.TseSerialStoredToCloud) | isAfterReplacement)
            {
                config.TseSerialStoredToCloud = serialNumber;
            }
            else
            {
                config.TseSerialStoredToCloud = config.TseSerialStoredToCloud + "," + serialNumber;
            }

            StoreConfiguration(config);
        }
    }

    /// <summary>
    ///     Determines if tse information is uploaded (serial or cert or crypto impl. info).
    /// </summary>
    /// <param name="config">The client configuration.</param>
    /// <param name="serialNumber">The serial number.</param>
    private bool _IsTseInformationUploaded(ClientConfigurationGermany config, string serialNumber)
    {
        // A plain substring test on the comma-separated list, so a serial contained inside a
        // longer one also counts as uploaded.
        return !string.IsNullOrEmpty(config.TseSerialStoredToCloud) && config.TseSerialStoredToCloud.Contains(serialNumber);
    }

    /// <summary>
    ///     Uploads TSE device information (serial number, cert, etc.) to the cloud.
    /// </summary>
    /// <param name="distributorId">The distributor id starts configuration and TSE operations.</param>
    /// <param name="organizationId">The organizationId.</param>
    /// <param name="terminalId">The terminalId.</param>
    /// <param name="bsiCertificationId">The bsiCertificationId.</param>
    /// <param name="initializationDate">The initializationDate.</param>
    /// <param name="certificateExpirationDate">The certificateExpirationDate.</param>
    /// <param name="serialNumber">The serialNumber.</param>
    /// <param name="type">The TSE type.</param>
    /// <param name="tseId">The tseId.</param>
    private void _UploadTseInformation(Guid distributorId, Guid? organizationId, Guid? terminalId, string bsiCertificationId, DateTimeOffset? initializationDate, DateTimeOffset? certificateExpirationDate, string serialNumber, TseType? type, Guid? tseId)
    {
        // Parameters are sent in the query string and only when non-null; the body is empty.
        var callData = new CloudFunctionCall
        {
            FunctionRelativeUrl = $"implementation/de/{distributorId}/tse/information2",
            Method = Method.POST,
            Body = string.Empty,
            Parameters = new List<CloudFunctionCallParameter>()
        };

        if (organizationId != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("organizationId", organizationId.Value, ParameterType.QueryString));
        }

        if (terminalId != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("terminalId", terminalId.Value, ParameterType.QueryString));
        }

        if (bsiCertificationId != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("bsiCertificationId", bsiCertificationId, ParameterType.QueryString));
        }

        if (initializationDate != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("initializationDate", initializationDate.Value, ParameterType.QueryString));
        }

        if (certificateExpirationDate != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("certificateExpirationDate", certificateExpirationDate.Value, ParameterType.QueryString));
        }

        if (serialNumber != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("serialNumber", serialNumber, ParameterType.QueryString));
        }

        if (type != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("type", type.Value, ParameterType.QueryString));
        }

        if (tseId != null)
        {
            callData.Parameters.Add(new CloudFunctionCallParameter("tseId", tseId.Value, ParameterType.QueryString));
        }

        // Queued through the base class's buffered cloud call.
        CallBufferedCloudFunction(callData);
    }

    /// <summary>
    ///     Gets the fiscal response germany.
    /// </summary>
    /// <param name="response">Signature.</param>
    /// <param name="fiscalDocumentStartTime">Transaction start time</param>
    /// <param name="taxPositions">Vat position list</param>
    /// <returns>FiscalDocumentResponse.</returns>
    private FiscalResponse _GetFiscalResponseGermany(TseFinishResponse response, long fiscalDocumentStartTime, List<DocumentTaxPosition> taxPositions)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response));
        }

        // Certificate and serial fall back to the values last stored in the configuration when the
        // TSE or the response lacks them.
        var tseCertificate = _tse?.TseCertificate ?? ClientConfiguration.UsedTseCertificate;
        var tseSerial = string.IsNullOrEmpty(response?.TseSerial) ? ClientConfiguration.UsedTseSerial : response.TseSerial;

        return FiscalResponseGermany.GetFiscalResponseGermany(response.TransactionNumber, taxPositions, response.Signature,
                                                              GetUniqueCashRegisterId(), response.PrintMessage, response.ErrorDescription, response.QrCodeDataString,
                                                              fiscalDocumentStartTime, response.TransactionEndTime, response.ProcessData, response.ProcessType,
                                                              tseSerial, response.TseTimeFormat, response.TseHashAlgorithm, response.TsePublicKey, response.TseSignatureCounter, tseCertificate, response.LastTransactionRevision);
    }

    /// <summary>
    ///     Gets the fiscal response germany.
    /// </summary>
    /// <returns></returns>
    private FiscalResponse _GetFiscalResponseGermany()
    {
        // All numbers are 0 and all texts empty; only register id, serial and certificate are
        // filled in.
        return FiscalResponseGermany.GetFiscalResponseGermany(0, null, string.Empty, GetUniqueCashRegisterId(),
                                                              string.Empty, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, ClientConfiguration.UsedTseSerial,
                                                              string.Empty, string.Empty, string.Empty, 0, ClientConfiguration.UsedTseCertificate, 0);
    }

    /// <summary>
    ///     Gets the fiscal start response germany.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">response</exception>
    private FiscalResponse _GetFiscalStartResponseGermany(TseResponse response)
    {
        if (response == null)
        {
            throw new ArgumentNullException(nameof(response));
        }

        var tseCertificate = _tse?.TseCertificate ?? ClientConfiguration.UsedTseCertificate;
        var tseSerial = string.IsNullOrEmpty(response?.TseSerial) ? ClientConfiguration.UsedTseSerial : response.TseSerial;

        // A start response carries no tax positions, print message or QR data; those arrive with
        // the finish response.
        return FiscalResponseGermany.GetFiscalResponseGermany(response.TransactionNumber, null, response.Signature,
                                                              GetUniqueCashRegisterId(), string.Empty, response.ErrorDescription, string.Empty, response.TransactionStartTime,
                                                              response.TransactionEndTime, response.ProcessData, response.ProcessType, tseSerial, response.TseTimeFormat,
                                                              response.TseHashAlgorithm, response.TsePublicKey, response.TseSignatureCounter, tseCertificate, response.LastTransactionRevision);
    }

    /// <summary>
    ///     Determines whether [is cash payment] [the specified payment].
    /// </summary>
    /// <param name="payment">The payment.</param>
    private static bool _IsCashPayment(DocumentPayment payment)
    {
        // A null payment counts as cash, and a payment without a type counts as non-cash.
        if (payment == null)
        {
            return true;
        }

        if (payment.PaymentType != null)
        {
            return ((PaymentType)payment.PaymentType).In(PaymentType.Cash);
        }

        return false;
    }

    /// <summary>
    ///     Gets the tse order.
    /// </summary>
    /// <param name="document">The document.</param>
    private TseOrder _GetTseOrder(Document document)
    {
        var items = new List<TseOrder.TseOrderLine>();

        // Each item becomes a line with quantity, caption and unit price computed as gross divided
        // by quantity: 3 items for 7.50 give a unit price of 2.50.
        foreach (var item in document.Positions.Where(w => w.Type == DocumentPositionType.Item || w.Type == DocumentPositionType.DiscountOrSurcharge).Cast<IBusinessTransactionTypePosition>())
        {
            if (item.Type == DocumentPositionType.Item)
            {
                var itemTyped = (DocumentPositionItem)item;
                items.Add(new TseOrder.TseOrderLine(itemTyped.Quantity, itemTyped.ItemCaption, itemTyped.GrossValue / itemTyped.Quantity));
            }

            // A discount or surcharge counts only when its business transaction type is Item or
            // RevenueOrExpense, and then as one line of quantity 1.
            if (item.Type == DocumentPositionType.DiscountOrSurcharge &&
                ((BusinessTransactionType)item.BusinessTransactionType).In(BusinessTransactionType.Item, BusinessTransactionType.RevenueOrExpense))
            {
                items.Add(new TseOrder.TseOrderLine(1, item.GetCaption(), item.GrossValue));
            }
        }

        return new TseOrder(document.FiscalDocumentNumber, document.FiscalDocumentRevision, items);
    }

    /// <summary>
    ///     Gets the security device state from tse state.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <returns>Security device state</returns>
    private SecurityDeviceState _GetSecurityDeviceStateFromTseState(TseStatus status)
    {
        switch (status)
        {
            case TseStatus.Connected:
            case TseStatus.ConnectedWarning:
            // A starting device counts as one that processes documents.
            case TseStatus.Starting:
                return SecurityDeviceState.DocumentsProcessed;

            case TseStatus.Critical:
            case TseStatus.Defective:
                return SecurityDeviceState.Defective;

            case TseStatus.Decommissioned:
                return SecurityDeviceState.Decommissioned;

            case TseStatus.Disconnected:
                return SecurityDeviceState.NotConnected;

            case TseStatus.NotInitialized:
                return SecurityDeviceState.NotInitialized;

            // Unknown states are logged and reported as defective.
            default:
                _logger.LogError($"Tse state {status} cannot be mapped to {nameof(SecurityDeviceState)}.");
                return SecurityDeviceState.Defective;
        }
    }

    /// <summary>
    ///     Adds the offline TSE storage.
    /// </summary>
    /// <param name="tseSerial">The tse serial.</param>
    /// <param name="storage">The storage object.</param>
    /// <exception cref="ArgumentNullException">tseSerial</exception>
    private void _addOfflineTseStorage(string tseSerial, OfflineTseDocumentStorage storage)
    {
        // In the cloud environment the document is not queued anywhere.
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return;
        }

        if (string.IsNullOrEmpty(tseSerial))
        {
            throw new ArgumentNullException(nameof(tseSerial));
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH, tseSerial);
        if (!Directory.Exists(storagePath))
        {
            Directory.CreateDirectory(storagePath);
        }

        // The timestamp name, down to fractions of a second, sorts oldest first for every reader
        // of the queue. The write bypasses buffering.
        FileOperation.WriteAllTextWithoutBuffering(Path.Combine(storagePath, DateTime.Now.ToString("yyyyMMddHHmmssfffff") + ".tse"), JsonConvert.SerializeObject(storage));
    }

    /// <summary>
    /// Get open offline signature count
    /// </summary>
    /// <param name="tseSerial"></param>
    /// <returns></returns>
    private int _GetTseOpenOfflineSignatureCount(string tseSerial)
    {
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return 0;
        }

        if (string.IsNullOrEmpty(tseSerial))
        {
            throw new ArgumentNullException(nameof(tseSerial));
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH, tseSerial);
        if (!Directory.Exists(storagePath))
        {
            return 0;
        }

        // Counts only *.tse files; files renamed to .work while being processed are not included.
        var files = Directory.GetFiles(storagePath, "*.tse").OrderBy(s => s).ToList();

        return files.Count();
    }

    /// <summary>
    ///     Processes the tse offline transactions.
    /// </summary>
    /// <param name="tseSerial">The tse serial.</param>
    /// <param name="count">count of transactions. -1 = all transactions, else count transactions.</param>
    /// <exception cref="ArgumentNullException">tseSerial</exception>
    /// <exception cref="ArgumentOutOfRangeException">count</exception>
    private void _processOfflineTseStorage(string tseSerial, int count = -1)
    {
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return;
        }

        if (string.IsNullOrEmpty(tseSerial))
        {
            throw new ArgumentNullException(nameof(tseSerial));
        }

        if (count < -1 || count == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(count), "Count must be -1 (process all) or greater 0.");
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH, tseSerial);
        if (!Directory.Exists(storagePath))
        {
            return;
        }

        var files = Directory.GetFiles(storagePath, "*.tse").OrderBy(s => s).ToList();
        if (files.Count == 0)
        {
            return;
        }

        // -1 means the whole queue; otherwise the oldest count files are handled. With 10 files
        // and count 7, files 1 to 7 are processed.
        if (count == -1)
        {
            count = files.Count;
        }

        foreach (var file in files.Take(count))
        {
            _logger.LogInformation("Process tse offline storage file: '" + file + "'");

            var newFile = file + ".work";
            // Renaming to .work takes the file out of the *.tse listing, so later listings do not
            // see it while it is processed.
            File.Move(file, newFile);

            OfflineTseDocumentStorage storage = JsonConvert.DeserializeObject<OfflineTseDocumentStorage>(File.ReadAllText(newFile));

            try
            {
                // storage get document without uniqueClientId and FiscalClient
                // resign process set this to the current client
                if (storage.Document.FiscalClient == null && storage.Document.UniqueClientId == Client.UniqueClientId)
                {
                    // Queued documents are stored without FiscalClient. It is set to this client
                    // when the stored UniqueClientId matches, and _StoreOrCancelDocument rejects
                    // any other client.
                    storage.Document.FiscalClient = this.Client;
                }

                FiscalResponse response = null;

                // The command name written by _CreateDisconnectedResponseAndStoreDocument selects
                // the path. resignProcess true skips taxonomy storage and the nested offline run.
                if (storage.CommandType == nameof(StoreDocument))
                {
                    response = _StoreDocument(storage.Document, true);
                }
                else if (storage.CommandType == nameof(CancelDocument))
                {
                    response = _CancelDocument(storage.Document, true);
                }

                // The file is deleted only after a real signature; otherwise the .work file
                // remains in place.
                if (response != null && response.FiscalisationDocumentNumber != -99)
                {
                    File.Delete(newFile);
                }

                _logger.LogInformation("Process tse offline storage file: '" + file + "' - finished.");
            }
            catch (KeyNotFoundException exception)
            {
                // KeyNotFoundException is treated as a document whose transaction never existed,
                // and its file is dropped.
                _logger.LogError(exception, "Error resigning document, document was never created - file will be deleted.");
                File.Delete(newFile);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error resigning document.");
                // Any other error restores the file name and stops the batch, so the remaining
                // files keep their order for the next run.
                File.Move(newFile, file);

                return;
            }
        }
    }

    /// <summary>
    ///     Gets the tse warning file.
    /// </summary>
    /// <returns>TseWarning</returns>
    private TseWarning _getTseWarningFile()
    {
        // The cloud environment keeps no warning state, so each call there starts from an empty
        // warning.
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return new TseWarning();
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH);
        if (!Directory.Exists(storagePath))
        {
            return new TseWarning();
        }

        if (!File.Exists(Path.Combine(storagePath, "tse.warning.json")))
        {
            return new TseWarning();
        }

        // Stored as tse.warning.json in the offline storage root, beside the per-serial folders.
        return JsonConvert.DeserializeObject<TseWarning>(File.ReadAllText(Path.Combine(storagePath, "tse.warning.json")));
    }

    /// <summary>
    ///     Sets the tse warning file.
    /// </summary>
    /// <param name="tseWarning">The tse warning.</param>
    private void _setTseWarning(TseWarning tseWarning)
    {
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return;
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH);
        if (!Directory.Exists(storagePath))
        {
            Directory.CreateDirectory(storagePath);
        }

        FileOperation.WriteAllTextWithoutBuffering(Path.Combine(storagePath, "tse.warning.json"), JsonConvert.SerializeObject(tseWarning));
    }

    /// <summary>
    /// Gets the offline tse storage count of path
    /// </summary>
    /// <param name="tseSerial"></param>
    /// <returns></returns>
    private int _GetOfflineStorageCount(string tseSerial)
    {
        if (FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
        {
            return 0;
        }

        if (string.IsNullOrEmpty(tseSerial))
        {
            return 0;
        }

        var storagePath = Path.Combine(GetClientStoragePath(), OFFLINE_TSE_STORAGE_PATH, tseSerial);
        if (!Directory.Exists(storagePath))
        {
            return 0;
        }

        // Unlike _GetTseOpenOfflineSignatureCount, a missing serial gives 0 here instead of
        // throwing.
        var files = Directory.GetFiles(storagePath, "*.tse");
        return files?.Length ?? 0;
    }

    /// <summary>
    /// Determines whether there are any open transactions to cancel before performing a TSE replacement.
    /// </summary>
    /// <param name="shouldContinueReplace">Outputs whether the replacement should proceed.</param>
    /// <returns>True if open transactions are to be canceled; otherwise, false.</returns>
    private bool _ShouldCancelOpenTransactionsForTseReplace(out bool shouldContinueReplace)
    {
        // Two answers: the return value says whether to cancel open transactions, and
        // shouldContinueReplace says whether to go on with the replacement at all.
        shouldContinueReplace = false;

        if (_tseReplacementRequired == TseReplacementState.None)
        {
            return false;
        }

        shouldContinueReplace = true;

        List<long> openTansactionsToBeCancelled = null;
        try
        {
            // Read through Tse; inside the replacement the lock owner passes the progress check.
            openTansactionsToBeCancelled = Tse.ListStartedTransactions(Client.UniqueClientId);
        }
        catch (HttpRequestException hrex)
        {
            // An error whose message starts with status 404 skips cancelling and lets the
            // replacement continue. Other errors are logged and treated like an empty list.
            if (hrex.Message.StartsWith("StatusCode: 404" /*Http.Status.NotFound*/))
            {
                return false;
            }

            _logger.LogError(hrex, "_ShouldCancelOpenTransactionsForTseReplace");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "_ShouldCancelOpenTransactionsForTseReplace");
        }

        // An empty or unreadable list also continues without cancelling.
        if (openTansactionsToBeCancelled == null || openTansactionsToBeCancelled.Count == 0)
        {
            this._LogTseEvent(LogLevels.Success, LogTypes.WarningMessage, $"There are no open transactions for {ClientConfiguration.PrimaryTse.TseDriver}");
            return false;
        }
        else
        {
            this._LogTseEvent(LogLevels.Warning, LogTypes.WarningMessage, $"{openTansactionsToBeCancelled.Count} open transaction exists for {ClientConfiguration.PrimaryTse.TseDriver}");
        }

        // A device without an expiry date gives null days, so its deactivation is not known to be
        // more than a week away and the replacement is not postponed.
        var numberOfDaysUntilTseDeactivation = (int?)(this._tse.CertificateExpirationDate - DateTimeOffset.Now)?.TotalDays;

        // TSE deactivation is more than a week away
        if (numberOfDaysUntilTseDeactivation > 7 && _tseReplacementRequired == TseReplacementState.PendingReplacement)
        {
            // With open transactions, a pending replacement waits while more than 7 days remain:
            // 10 days left postpones it, 5 days cancels them and goes on. An immediate replacement
            // never waits here, and a device without an expiry date does not either.
            shouldContinueReplace = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks whether the TSE replacement lock is currently held (i.e., a replacement is in progress).
    /// </summary>
    /// <param name="timeout">Maximum milliseconds to wait for the lock. 0 means non-blocking.</param>
    /// <returns>True if the lock is currently held by another thread (replacement in progress); false if free.</returns>
    private bool _CheckIfTseReplaceIsInProgress(int timeout = DEFAULT_REPLACEMENT_WAIT)
    {
        // The lock owner, the replacement itself, must pass every guard it calls, or it would stop
        // its own work.
        if (Monitor.IsEntered(_changeTseLock))
        {
            // Current thread holds the lock
            return false;
        }

        var inProgress = false;
        // Briefly taking the lock shows that no replacement holds it. Waiting up to timeout
        // milliseconds (50 by default) lets a replacement that is just finishing release it first.
        Monitor.TryEnter(_changeTseLock, timeout, ref inProgress);

        if (inProgress)
        {
            Monitor.Exit(_changeTseLock);
        }

        // True only when the lock could not be taken within the timeout.
        return !inProgress;
    }

    /// <summary>
    /// Checks if the certificate of the tse is expired.
    /// </summary>
    /// <returns>True if tse certificate is expired.</returns>
    private bool _IsCertificateExpired()
    {
        // No TSE or no expiry date counts as not expired, and the exact expiry moment counts as
        // expired.
        return _tse?.CertificateExpirationDate is { } certEnd && certEnd <= DateTimeOffset.Now;
    }

    /// <summary>
    /// Downloads the provisioned replacement tse configuration from the cloud
    /// </summary>
    /// <returns>New provisioned tse configuration</returns>
    /// <exception cref="InvalidOperationException">In error cases</exception>
    private TseConfiguration _ProvisionReplaceTse()
    {
        var clientId = Client.UniqueClientId;

        if (ClientConfiguration == null)
        {
            throw new InvalidOperationException("FiscalModuleImplementationConfiguration is null or not of type germany.");
        }

        if (ClientConfiguration.ReplaceTse == null)
        {
            throw new InvalidOperationException("ReplaceTse is null and cannot be provisionned");
        }

        TseConfiguration provisionToBReplacedTse = null;

        // The connector is disposed when the method ends.
        using var cloudConnector = new CloudConnector(_logger, ValidationErrorSource, this.CloudService?.ProxyConfiguration);

        cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

        _logger.LogInformation($"{nameof(_ProvisionReplaceTse)} download tse data for terminal: {clientId}");

        var result = cloudConnector.Get<string>($"configuration/de/clientConfiguration/{clientId}/provisionReplaceTse");

        // Uses the fiscal client serializer settings, so the configuration deserializes the same
        // way as downloaded clients.
        provisionToBReplacedTse = JsonConvert.DeserializeObject<TseConfiguration>(result, FiscalModuleManagement.GetFiscalClientJsonSerializerSettings());

        if (provisionToBReplacedTse == null)
        {
            // An empty result is reported as KeyNotFoundException.
            throw new KeyNotFoundException("The specified client was not found or you are not authorized for access.");
        }

        return provisionToBReplacedTse;
    }

    /// <summary>
    /// Re-provisions a deleted fiskaly tse of a test client.
    /// </summary>
    private void _ReProvisioningTestTse()
    {
        // Only test clients may get a new TSE automatically.
        if (!Client.TestClient)
        {
            throw new InvalidOperationException("Tss in deleted state but client is no test client for automatic renew of tss.");
        }

        // In the local environment a cloud service must be configured; the cloud environment skips
        // this check.
        if (CloudService == null && FiscalStorageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Local)
        {
            throw new InvalidOperationException("Cannot renew tss because there's is no cloud service configured.");
        }

        if (string.IsNullOrEmpty(CloudApiKey) && string.IsNullOrEmpty(CloudApiSecret) && Client.UniqueClientId == Guid.Parse("00000000-0000-0000-0000-000000000001"))
        {
            CloudApiKey = "<CLOUD_API_KEY>";
            CloudApiSecret = "<CLOUD_API_SECRET>";
        }

        var cloudConnector = new CloudConnector(_logger, ValidationErrorSource, this.CloudService?.ProxyConfiguration);

        cloudConnector.Authenticate(CloudApiKey, CloudApiSecret);

        // A PATCH on the provisioning endpoint returns the whole client with a new TSE
        // configuration.
        var response = cloudConnector.Patch<string>($"implementation/de/{Client.UniqueClientId}/tse/provisioning");

        var reprovisionedClientConfig = JsonConvert.DeserializeObject<FiscalClient>(response, FiscalModuleManagement.GetFiscalClientJsonSerializerSettings());

        if (reprovisionedClientConfig == null)
        {
            throw new InvalidOperationException("New tse configuration for client cannot be downloaded.");
        }

        if (reprovisionedClientConfig.FiscalModulImplementationConfiguration is not ClientConfigurationGermany clientConfig)
        {
            throw new InvalidOperationException("New tse configuration for client cannot be downloaded, FiscalModuleImplementationConfiguration is null or not of type germany.");
        }

        // The FiskalyCloud instance is built from the apiKey, apiSecret and tseAdminPin parameters
        // of the returned primary TSE.
        _tse = new FiskalyCloud(clientConfig.PrimaryTse.GetTseParameter(Client.UniqueClientId, "apiKey", false), clientConfig.PrimaryTse.GetTseParameter(Client.UniqueClientId, "apiSecret", false),
                                clientConfig.PrimaryTse.TseId, Client.UniqueClientId, _logger, GetUniqueCashRegisterId(), clientConfig.PrimaryTse.GetTseParameter(Client.UniqueClientId, "tseAdminPin", false), CloudService?.ProxyConfiguration);

        // Initialized with an empty callback; the returned configuration is stored once afterwards
        // instead.
        _tse.Initialize(Client.UniqueClientId, GetUniqueCashRegisterId(), clientConfig.PrimaryTse, _ => { }, false);

        StoreConfiguration(clientConfig);
    }

    /// <summary>
    ///     Try initializing TSE.
    /// </summary>
    /// <returns>bool.</returns>
    private bool _TryInitializeTse()
    {
        try
        {
            // Failures are logged and reported as false, and the replacement goes on either way.
            _InitializeTse(ClientConfiguration.PrimaryTse);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "_TryInitializeTse");
        }

        return false;
    }

    /// <summary>
    ///     Initializes the sets the TSE.
    /// </summary>
    /// <param name="tseConfiguration">The tse configuration.</param>
    /// <param name="isReplace">True if tse is currently replaced (testing for correct initialisation because of Swiss hardware devices use case)</param>
    private void _InitializeTse(TseConfiguration tseConfiguration, bool isReplace = false)
    {
        //Old TSE is already initialised, so we finished this operations before (replace initialisation)
        if(_tse.IsInitialized) return;

        // The callback swaps in the configuration Initialize returns and stores it together with
        // the device's certificate and serial.
        _tse.Initialize(Client.UniqueClientId, GetUniqueCashRegisterId(), tseConfiguration, m =>
                        {
                            ClientConfiguration.PrimaryTse = m;
                            ClientConfiguration.UsedTseCertificate = _tse.TseCertificate;
                            ClientConfiguration.UsedTseSerial = _tse.TseSerial;
                            StoreConfiguration(ClientConfiguration);
                        }, isReplace);

        if (_tse != null && !string.IsNullOrEmpty(_tse.TseSerial))
        {
            // The current time is sent as initialization date here, unlike the start-up upload,
            // which asks the TSE or document storage.
            this._UploadTseInformationIfNotUploaded(
                this.ClientConfiguration,
                Client.DistributerId,
                Client.LicenseConsumerId,
                Client.UniqueClientId,
                _tse.BsiCertificationId,
                DateTimeOffset.Now,
                _tse.CertificateExpirationDate,
                _tse.TseSerial,
                _tse.Type,
                _tse.TseId ?? Guid.NewGuid(),
                false);
        }

            // Runs after every initialization that reaches this point, even when no serial was
            // available for the information upload.
            _SetTseVersionToCloud();
    }

    /// <summary>
    /// Sets the TSE Implementation Version and Formfactor to the ccloud
    /// </summary>
    private void _SetTseVersionToCloud()
    {
        string payload = null;
        // Only Swissbit hardware yields a version string, of the form SWISSBIT:<form
        // factor>:<software version>. Any other TSE sends the parameter with a null value.
        if (_tse is SwissbitHardware swissbit)
        {
            payload = $"SWISSBIT:{swissbit.TseStatus.TseFormFactor}:{swissbit.TseStatus.TseSoftwareVersion}";
        }

        CallBufferedCloudFunction(new CloudFunctionCall
        {
            FunctionRelativeUrl = $"configuration/de/clientConfiguration/{Client.UniqueClientId}/tseVersion",
            Method = Method.POST,
            Parameters = new List<CloudFunctionCallParameter> { new("tseVersionInformation", payload, ParameterType.QueryString) }
        });
    }

    /// <summary>
    /// Updates the client configuration after the replacement of tse.
    /// </summary>
    /// <param name="originalReplaceTse">The original replace TSE.</param>
    private void _UpdateConfigurationAfterReplacement(TseConfiguration originalReplaceTse)
    {
        // The provisioned replacement becomes the primary TSE, and the force flag is cleared.
        ClientConfiguration.PrimaryTse = ClientConfiguration.ReplaceTse;
        ClientConfiguration.ShouldForceReplaceTse = false;
        // Certificate and serial come from the loaded device, not from the configuration.
        ClientConfiguration.UsedTseCertificate = _tse.TseCertificate;
        ClientConfiguration.UsedTseSerial = _tse.TseSerial;

        ClientConfiguration.ReplaceTse = originalReplaceTse; //Our current replace Config should already be the primaryTse that we have initialised
        //in the process. Therefore we can reset our replaceTse in the end to the originally
        //configured one.

        StoreConfiguration(ClientConfiguration);
    }

    /// <summary>
    /// Checks if a new Swissbit hardware device is available for the replacement.
    /// Always true if the configured replacement tse is no Swissbit hardware device.
    /// </summary>
    private bool _CheckIfHardwareExists()
    {
        var replaceTse = ClientConfiguration.ReplaceTse;
        // Replacements that do not use Swissbit hardware need no local device.
        if (replaceTse == null || replaceTse.TseDriver != TseDriver.Swissbit)
        {
            return true;
        }

        // Excludes the device currently configured as primary.
        var swissbitHardwareDevice = _GetFirstNewSwissbitDevice(ClientConfiguration.PrimaryTse);

        if (swissbitHardwareDevice == null)
        {
            this._LogTseEvent(LogLevels.Warning, LogTypes.TseHardwareCheck, "There is no available Swissbit device");
            return false;
        }

        this._LogTseEvent(LogLevels.Success, LogTypes.TseHardwareCheck, "There is available Swissbit device");
        return true;
    }

    /// <summary>
    ///     Logs a TSE event to the cloud monitoring system.
    /// </summary>
    /// <param name="logLevel">The log level.</param>
    /// <param name="logType">The log type.</param>
    /// <param name="message">The log message.</param>
    private void _LogTseEvent(LogLevels logLevel, LogTypes logType, string message)
    {
        if (!_CanSaveEventLog(out var accessLicense))
        {
            return;
        }

        Version actualVersion;

        // The version comes from Client.UsedVersion when set, otherwise from this assembly; a
        // malformed UsedVersion makes Version.Parse throw.
        if (string.IsNullOrWhiteSpace(Client.UsedVersion))
        {
            actualVersion = GetType().Assembly.GetName().Version;
        }
        else
        {
            actualVersion = Version.Parse(Client.UsedVersion);
        }

        var entity = new LogEventParameter
        {
            ApiKey = CloudApiKey,
            ApiSecret = CloudApiSecret,
            CreatedByUser = CloudApiKey,
            License = accessLicense,
            LogGroup = LogGroups.TSE,
            LogLevel = logLevel,
            LogMessage = message,
            LogType = logType,
            Terminalid = Client.UniqueClientId,
            TriggerSource = TriggerSources.Client,
            Version = actualVersion
        };


        // The cloud credentials travel with each event inside the entity.
        FiscalStorageProvider.MonitoringClient.SaveLogEvent(entity);
    }

    /// <summary>
    /// Determines whether event logging is available (API credentials and cloud archive license are set).
    /// </summary>
    /// <param name="accessLicense">Receives the cloud archive access license when logging is available; otherwise null.</param>
    /// <returns>True when logging is available; otherwise false.</returns>
    private bool _CanSaveEventLog(out string accessLicense)
    {
        accessLicense = null;
        if (string.IsNullOrWhiteSpace(CloudApiKey) || string.IsNullOrWhiteSpace(CloudApiSecret))
        {
            return false;
        }

        // The first access license starting with "CloudArchive" is used. Without one there is no
        // event logging and no automatic replacement.
        var codes = ClientLicensing.GetClientLicenseAccessLicenses(Client.UniqueClientId, Client.LicenseConsumerId, FiscalClient.LicenseKey);
        accessLicense = codes != null
            ? codes.FirstOrDefault(w => w.StartsWith("CloudArchive"))
            : null;

        return !string.IsNullOrWhiteSpace(accessLicense);
    }

    /// <summary>
    ///     Checks if eod is needed (last document not of type EOD)
    /// </summary>
    private bool _CheckIfEodIsNeeded()
    {
        // True whenever GetLastDocument(true) returns a document; the storage provider decides
        // which documents that argument selects.
        var lastDocument = FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);
        return lastDocument != null;

    }

    /// <summary>
    ///     Cancels the open transactions.
    /// </summary>
    /// <param name="tryReplaceTse">The try replace TSE.</param>
    /// <returns>Fiscal Response result</returns>
    private List<FiscalResponse> _CancelOpenTransactionsInternal(bool tryReplaceTse = true)
    {
        if (_CheckIfTseReplaceIsInProgress())
        {
            throw new Exception(REPLACEMENT_PROGRESS_MESSAGE);
        }

        // Null or an empty list returns null, not an empty result.
        var currentStartedTransactions = Tse.ListStartedTransactions(Client.UniqueClientId);

        if (currentStartedTransactions == null || currentStartedTransactions.Count == 0)
        {
            return null;
        }

        var listResult = new List<FiscalResponse>();

        foreach (var number in currentStartedTransactions)
        {
            TransactionResponse transactionResponse = null;

            // Only FiskalyCloud supplies the transaction's revision and start time; for other TSEs
            // revision 0 and the current time are used.
            if (Tse is FiskalyCloud fiskalyTse)
            {
                transactionResponse = fiskalyTse.GetTransactionResponse(Client.UniqueClientId, number);
            }

            var documentId = Guid.NewGuid();
            // A synthetic receipt with a new GUID as id and number and a placeholder user carries
            // the transaction number into _CancelDocument.
            var document = new Document
                           {
                               UniqueClientId = Client.UniqueClientId,
                               DocumentType = DocumentType.Receipt,
                               CreateDate = DateTime.Now,
                               BookDate = DateTime.Now,
                               CancellationDocument = false,
                               DocumentGuid = documentId,
                               DocumentId = documentId.ToString(),
                               DocumentTypeCaption = "CancelTransaction",
                               DocumentNumber = documentId.ToString(),
                               PositionCount = 0,
                               FiscalDocumentNumber = (int)number,
                               FiscalDocumentRevision = transactionResponse?.LatestRevision ?? 0,
                               FiscalDocumentStartTime = transactionResponse?.TimeStart ?? DateTimeOffset.Now.ToUnixTimeSeconds(),
                               User = new User
                                      {
                                          Caption = "User 1", Id = "1"
                                      },
                               FiscalClient = Client
                           };

            // False marks this as a regular cancel, so it is stored in the taxonomy like any other
            // cancellation.
            var fiscalResponse = _CancelDocument(document, false, tryReplaceTse);

            // skip if fail
            if (fiscalResponse.FiscalisationDocumentNumber == -99)
            {
                throw new InvalidOperationException("Tse is not connected.");
            }

            listResult.Add(fiscalResponse);
        }

        return listResult;
    }

    /// <summary>
    /// Tries the decomissioning for a client, we have to do this to be able to use the device with a new client
    /// </summary>
    /// <param name="tse">Tse instance information</param>
    /// <param name="clientId">New clientId to be decomissioned</param>
    /// <param name="logger">Logger instance to enable logging</param>
    /// <param name="error">Out parameter that contains error messages as string</param>
    /// <returns>Returns whether the decomissioning process was successfull</returns>
    private static bool _DecomissionTseClient(TseBase tse, Guid clientId, ILogger logger, out string error)
    {
        // A null or uninitialized TSE is not touched and reports failure.
        if (tse is not { IsInitialized: true })
        {
            error = "TSE is not initialized.";
            return false;
        }

        (bool success, int openTransactions, string message) = tse.DecomissionClient(clientId);


        if (!success)
        {
            logger.LogError("Error on decomissioning client: " + message);
            error = message;
            return false;
        }

        // The TSE is closed only when no transactions remain open after decommissioning.
        if (openTransactions == 0)
        {
            try
            {
                tse.CloseTse();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error on closing tse");
                error = ex.Message;
                return false;
            }
        }

        error = string.Empty;
        return true;
    }

    /// <summary>
    /// Moves the offline folder from a previous run or misconfiguration
    /// </summary>
    /// <param name="tseSerial">Current Tse Serial</param>
    /// <param name="clientStoragePath">Path to the storage</param>
    private static void _MoveOfflineFolder(string tseSerial, string clientStoragePath)
    {
        var storagePath = Path.Combine(clientStoragePath, OFFLINE_TSE_STORAGE_PATH, tseSerial);
        // An existing target folder is removed first; Directory.Delete without recursion throws if
        // the folder still contains entries.
        if (Directory.Exists(storagePath))
        {
            Directory.Delete(storagePath);
        }

        var globalStoragePath = Path.Combine(clientStoragePath, OFFLINE_TSE_STORAGE_PATH);


        if (Directory.Exists(globalStoragePath))
        {
            // The first other serial folder holding *.tse files is renamed to the target; only one
            // folder moves per call.
            foreach (var directory in Directory.GetDirectories(globalStoragePath))
            {
                if (directory == storagePath)
                {
                    continue;
                }

                // Path.Combine returns directory itself here, because GetDirectories yields full
                // paths.
                var files = Directory.GetFiles(Path.Combine(globalStoragePath, directory), "*.tse");

                if (files.Length == 0)
                {
                    continue;
                }

                Directory.Move(directory, storagePath);
                return;
            }
        }
    }


    /// <summary>
    /// If the configured replacement tse configData is a swissbit device, handle the hardware devices accordingly (Using Tse Serials)
    /// </summary>
    /// <param name="newTseConfiguration">The configuration of the New replacement tse</param>
    /// <param name="oldTseConfiguration">The configuration of the actual tse to be replaced</param>
    /// <param name="logger">The logger</param>
    /// <param name="uniqueClientId">The ClientId</param>
    /// <param name="uniqueCashRegisterId">The unique CashRegisterId (driver&shop&terminal)</param>
    /// <returns>Just returns a new TseBase Object for swissbit hardware</returns>
    /// <exception cref="Exception"></exception>
    private static TseBase _HandleSwissbitHardware(TseConfiguration newTseConfiguration, TseConfiguration oldTseConfiguration, ILogger logger, Guid uniqueClientId, string uniqueCashRegisterId)
    {
        if (newTseConfiguration == null || newTseConfiguration.TseDriver != TseDriver.Swissbit)
        {
            return null;
        }

        // Picks a device whose serial differs from the old primary TSE id.
        var swissbitHardwareDevice = _GetFirstNewSwissbitDevice(oldTseConfiguration);

        if (swissbitHardwareDevice == null)
        {
            throw new Exception("Please plug hardware device for replacement");
        }

        // Credentials come from the replacement configuration's parameters.
        TseBase localSwissbit = new SwissbitHardware(swissbitHardwareDevice.TseSerial, logger, uniqueClientId, uniqueCashRegisterId, newTseConfiguration.TseParameter.First(f => f.ParameterName == "adminPuk").ParameterValue,
                                                     newTseConfiguration.TseParameter.First(f => f.ParameterName == "adminPin").ParameterValue,
                                                     newTseConfiguration.TseParameter.First(f => f.ParameterName == "timeAdminPin").ParameterValue);

        // A device that is already initialized is returned as is.
        if (localSwissbit.Status == TseStatus.NotInitialized)
        {
            // The callback writes driver, GUID, id and parameters back into newTseConfiguration.
            // That is the same object the caller passed as ReplaceTse, so the later _LoadTse opens
            // the new device.
            newTseConfiguration.TseId = "NEW";
            localSwissbit.Initialize(uniqueClientId, uniqueCashRegisterId, newTseConfiguration, t =>
                                     {
                                         newTseConfiguration.TseDriver = t.TseDriver;
                                         newTseConfiguration.TseGuid = t.TseGuid;
                                         newTseConfiguration.TseId = t.TseId;
                                         newTseConfiguration.TseParameter = t.TseParameter;
                                     }, true);
        }

        return localSwissbit;
    }

    /// <summary>
    /// Gets the first Swissbit device that is not the currently used tse.
    /// </summary>
    /// <param name="oldTseConfiguration"></param>
    /// <returns></returns>
    private static SwissbitHardwareDevice _GetFirstNewSwissbitDevice(TseConfiguration oldTseConfiguration)
    {
        SwissbitHardwareDevice swissbitHardwareDevice = null;
        // Without a Swissbit id for the old TSE, any new device qualifies.
        if (oldTseConfiguration != null && oldTseConfiguration.TseDriver == TseDriver.Swissbit && !string.IsNullOrWhiteSpace(oldTseConfiguration.TseId))
        {
            //Different serial of initialised TSE and device available
            swissbitHardwareDevice = SwissbitHardwareDevice.GetNewLocalSecuritySystems(false).Where(d => d.TseSerial != oldTseConfiguration.TseId).FirstOrDefault();
        }
        else
        {
            swissbitHardwareDevice = SwissbitHardwareDevice.GetNewLocalSecuritySystems(false).FirstOrDefault();
        }

        return swissbitHardwareDevice;
    }

    /// <summary>
    /// Logs diagnostic information as warning.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="message">The message.</param>
    /// <param name="data">The data.</param>
    private static void _DEVLog(ILogger logger, string message, List<object> data)
    {
        // Null data logs the literal text NoData.
        var dataString = "NoData";
        if (data != null)
        {
            // objects are written by type name only, so credentials held in configurations stay out of the log
            dataString = JsonConvert.SerializeObject(data.Select(d => d == null || d is string || d.GetType().IsPrimitive ? d : d.GetType().Name));
        }

        // Logged at warning level with the prefix "DEV Log - ".
        logger.LogWarning("DEV Log - " + message + " data:" + dataString);
    }

    #endregion
}
