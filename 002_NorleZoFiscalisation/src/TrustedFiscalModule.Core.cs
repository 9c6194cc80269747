/*
 * Defines a base fiscal module that holds the client, the storage provider and a debug info
 * writer, and a sealed module that wraps one country implementation. Each public operation checks
 * the client id, argument shape and state, then delegates to the country module. Client changes
 * reported by the module go through closures that reread the stored client configuration, change
 * one field and save it. Audit entries pass through module validation, then an ordering check
 * against the stored log, and only then are written. Cloud backup operations require cloud API
 * credentials and the CloudBackup access licence before any request is sent.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DebugInfoWriter;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common.Licensing;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Provider;
using NorleZo.Fiscalisation.Storage.AuditLog;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace NorleZo.Fiscalisation;

public abstract class TrustedFiscalModuleBase : LoggingBase
{
    private FiscalDataStorageProvider _fiscalDataStorageProvider;
    protected readonly FiscalClient Client;
    protected readonly IDebugInfoWriter DebugInfoWriter;

    protected TrustedFiscalModuleBase(FiscalClient client, ILogger logger, string logSource, FiscalDataStorageProvider storageProvider) : base(logger, logSource)
    {
        Client = client ?? throw new ArgumentNullException(nameof(client));
        _fiscalDataStorageProvider = storageProvider ?? throw new ArgumentNullException(nameof(storageProvider));
        // The debug writer is created once per module, keyed by the client id.
        DebugInfoWriter = DebugInfoWriterFactory.Instance.CreateWriter(client.UniqueClientId, _fiscalDataStorageProvider);
    }

    public FiscalClient FiscalClient => Client;
    public FiscalDataStorageProvider FiscalStorageProvider => _fiscalDataStorageProvider;
    protected FiscalModuleEnvironment FiscalModuleEnvironment => _fiscalDataStorageProvider.FiscalModuleEnvironment;

    /// <summary>
    /// For store "12" and terminal "3", the result is "12-3".
    /// </summary>
    public static string GetUniqueCashRegisterId(string storeNumber, string terminalNumber, char countrySeparator = '-') => $"{storeNumber}{countrySeparator}{terminalNumber}";

    public Document GetEndOfDayDocument(FiscalClient client, bool closeMonth = false, User user = null)
    {
        return FiscalStorageProvider.DocumentStorageProvider.GetEndOfDayDocument(client, closeMonth, user, GetItemsExcludedFromRevenue());
    }

    [Obsolete("Do not use anymore according to cloud fiscalisation.")]
    public string GetStorageBasePath() => _fiscalDataStorageProvider.StorageBasePath;

    [Obsolete("Do not use anymore according to cloud fiscalisation.")]
    public string GetClientStoragePath() => Path.Combine(_fiscalDataStorageProvider.StorageBasePath, Client.UniqueClientId.ToString());

    public List<DebugInfoModel> GetDebugInfoModels()
    {
        return DebugInfoWriter.GetDebugInfos();
    }

    /// <summary>
    /// Writes one zip entry per payload returned for the identifier, each timestamped with the
    /// local time.
    /// </summary>
    public void ExportDebugInfo(Stream stream, string identifier)
    {
        ZipOutputStream zipStream = new ZipOutputStream(stream);
        var filePayloadTuples = DebugInfoWriter.ExportDebugInfo(identifier);
        foreach (var filePayload in filePayloadTuples)
        {
            var (payloadStream, filepath) = filePayload;
            var zipEntry = new ZipEntry(filepath) { DateTime = DateTime.Now };
            zipStream.PutNextEntry(zipEntry);

            // The payload is copied through a 4 KB buffer, and each payload stream is closed right
            // after its entry.
            StreamUtils.Copy(payloadStream, zipStream, new byte[4096]);
            zipStream.CloseEntry();
            payloadStream.Close();
        }

        // Closing the zip stream still writes the archive directory. Because IsStreamOwner is
        // false, the caller's stream is left open.
        zipStream.IsStreamOwner = false;
        zipStream.Close();
    }

    /// <summary>
    /// The base returns null. Subclasses override this to supply the list that GetEndOfDayDocument
    /// passes to the document store.
    /// </summary>
    protected virtual List<(BusinessTransactionType businessTransactionType, bool includeCustomerVatId)> GetItemsExcludedFromRevenue()
    {
        return null;
    }
}

public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
{
    private readonly IFiscalModulImplementation _fiscalModule;
    private readonly AuditLogStorageProvider _auditLogStorageProvider;
    private readonly IClientStatusReporter _clientStatusReporter;
    private readonly List<IStorageProvider> _storageProviders = new List<IStorageProvider>();
    private readonly TimeChecker _timeChecker;
    private string _cloudApiKey;
    private string _cloudApiSecret;
    private bool _cloudCanConnect;

    // Persist a changed value of the client in the configuration provider.
    private readonly Action<bool> _updateMovedToCloud;
    private readonly Action<DateTimeOffset> _updateDecommissioningDate;
    private readonly Action<DateTimeOffset> _updateInitializationDate;
    private readonly Action<string> _updateVersion;
    private readonly Action<string> _updateIotAccessKey;
    private readonly Action<string> _updateGlobalShortId;
    private readonly Action<Guid, string, string, CommandExecutionParameter> _updateMyConfiguration;

    /// <summary>
    /// Wraps a country module. Changes of the client (version, dates, keys) are written to the
    /// configuration provider; a pushed configuration is handed to updateMyConfiguration.
    /// </summary>
    public TrustedFiscalModule(FiscalClient client, ILogger logger, IFiscalModulImplementation fiscalModule, FiscalDataStorageProvider storageProvider,
        AuditLogStorageProvider auditLogStorageProvider, ConfigurationProviderBase configurationProvider, IClientStatusReporter clientStatusReporter,
        Action<Guid, string, string, CommandExecutionParameter> updateMyConfiguration = null, string cloudApiKey = "", string cloudApiSecret = "")
        : base(client, logger, nameof(TrustedFiscalModule), storageProvider)
    {
        _fiscalModule = fiscalModule ?? throw new ArgumentNullException(nameof(fiscalModule));
        _auditLogStorageProvider = auditLogStorageProvider ?? throw new ArgumentNullException(nameof(auditLogStorageProvider));
        if (configurationProvider == null)
        {
            throw new ArgumentNullException(nameof(configurationProvider));
        }

        _clientStatusReporter = clientStatusReporter;
        // the credentials are kept by CloudConnect once the cloud has accepted them (the service connects right after)
        _timeChecker = TimeCheckerFactory.Create(logger, fiscalModule.CountryProperties, client.UniqueClientId, storageProvider.FiscalModuleEnvironment);

        // Each change rereads the stored client before changing it, so one persisted field does
        // not overwrite another. Only the stored configuration changes; the Client held by this
        // module does not.
        void Persist(Action<FiscalClient> change)
        {
            var storedClient = configurationProvider.GetClientConfiguration(client.UniqueClientId);
            change(storedClient);
            configurationProvider.UpdateClient(storedClient);
        }

        _updateMovedToCloud = movedToCloud => Persist(c => c.MovedToCloud = movedToCloud);
        _updateDecommissioningDate = date => Persist(c => c.DecommissionedDate = date);
        _updateInitializationDate = date => Persist(c => c.InitializationDate = date);
        // When the client has no cash register software, nothing is changed, but the client is
        // still saved.
        _updateVersion = version => Persist(c =>
        {
            if (c.CashRegister?.Software != null)
            {
                c.CashRegister.Software.Version = version;
            }
        });
        _updateIotAccessKey = key => Persist(c => c.IotAccessKey = key);
        _updateGlobalShortId = globalShortId => Persist(c => c.GlobalShortId = globalShortId);
        // Without a handler, a configuration push is only logged as a warning.
        _updateMyConfiguration = updateMyConfiguration ?? ((_, _, _, _) => _logger.LogWarning("Configuration push for client {ClientId} not handled.", client.UniqueClientId));

        // Gives the country module a reference back to this wrapper before any call is made, and
        // subscribes to cloud authentication failures when a cloud service exists.
        _fiscalModule.TrustedFiscalModule = this;
        if (_fiscalModule.CloudService != null)
        {
            _fiscalModule.CloudService.AuthenticationFailure += CloudServiceOnAuthenticationFailure;
        }
    }

    public IFiscalModulImplementation ModulImplementation => _fiscalModule;

    public Guid UniqueClientId => Client.UniqueClientId;

    public Guid LicenseConsumerId => Client.LicenseConsumerId;

    public string LicenseKey => Client.LicenseKey;

    /// <summary>
    /// The country module's status, with whether the cloud accepted the client's credentials.
    /// </summary>
    public FiscalClientStatus FiscalClientStatus
    {
        get
        {
            // The country module may return null. Otherwise CloudConnectionPossible is overwritten
            // from _cloudCanConnect on every read.
            var status = _fiscalModule.FiscalClientStatus;
            if (status != null)
            {
                status.CloudConnectionPossible = _cloudCanConnect;
            }

            return status;
        }
    }

    public bool StoreErrorDocumentsToDisk
    {
        get => FiscalStorageProvider.DocumentStorageProvider.StoreErrorDocumentsToDisk;
        set => FiscalStorageProvider.DocumentStorageProvider.StoreErrorDocumentsToDisk = value;
    }

    #region Initialization and migration

    /// <summary>
    /// Initializes the client with its start document (of the country's start document type, a
    /// null receipt but for Lithuania's Z report) and records the initialization date.
    /// </summary>
    public FiscalResponse InitializeClient(Document startDocument)
    {
        if (startDocument == null)
        {
            throw new ArgumentNullException(nameof(startDocument));
        }

        if (startDocument.UniqueClientId != UniqueClientId)
        {
            throw new ArgumentOutOfRangeException(nameof(UniqueClientId), "UniqueClientId doesn't match internal clientId!");
        }

        // Rejects any document whose type differs from the country's start document type.
        if (startDocument.DocumentType != GetFiscalCountryProperties().StartDocumentType)
        {
            throw new ArgumentOutOfRangeException(nameof(startDocument), $"Document type of startDocument must be {GetFiscalCountryProperties().StartDocumentType}.");
        }

        // Both state checks run before the document is touched or validated.
        _ValidateAlreadyDecommissioned();
        _ValidateAlreadyInitialized();

        var requestTime = DateTime.Now;
        if (startDocument.FiscalDocumentStartTime == null)
        {
            // The start time defaults to the current Unix time in seconds.
            startDocument.FiscalDocumentStartTime = DateTimeOffset.Now.ToUnixTimeSeconds();
        }

        var validationResult = ValidateDocument(startDocument);
        // Only Error-level results stop initialization. Warnings go back to the caller in
        // result.ValidationResult.
        if (validationResult.Count(w => w.ErrorLevel == Common.Validation.ErrorLevel.Error) > 0)
        {
            throw new ValidationException("One or more document validation error occured!");
        }

        var result = _fiscalModule.InitializeClient(startDocument);

        // The initialization date and the audit entry are recorded only after the country module
        // returns. An exception from the module leaves both unwritten.
        DoSetInitializationDate(DateTimeOffset.Now, true, true);
        AddAuditLog(LogEntryType.ApplicationInitialize, DateTime.Now, true, out _, "AUTO: Client initialized.", startDocument.DocumentGuid, startDocument.User);

        // requestTime was taken before the module call, so it marks when the request began.
        result = _AddCountryAgnosticData(result, requestTime, startDocument);
        if (result != null)
        {
            result.ValidationResult = validationResult;
        }

        return result;
    }

    /// <summary>
    /// Migrates the client's data from an external service into a client that has never been
    /// initialised.
    /// </summary>
    public void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        if (string.IsNullOrEmpty(serviceUrl))
        {
            throw new ArgumentNullException(nameof(serviceUrl));
        }

        // Only a client in NotInitialized state can be migrated.
        if (FiscalClientStatus.State != FiscalClientState.NotInitialized)
        {
            throw new InvalidDataException($"Fiscal client with id '{Client.UniqueClientId}' not in state NotInitialized.");
        }

        _fiscalModule.MigrateClient(serviceUrl, param1, param2, param3, param4, param5);
    }

    #endregion

    /// <summary>
    /// A cancellation of the document: a copy with a new guid, every position, payment and tax
    /// position reverted (signs turned), referring to the original and without fiscal response.
    /// </summary>
    public Document RevertDocument(Document document)
    {
        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        // The deep clone leaves the original unchanged. Collections that are null are skipped
        // rather than reverted.
        var reverted = document.DeepClone();
        reverted.DocumentGuid = Guid.NewGuid();
        reverted.FiscalResponse = null;
        reverted.CancellationDocument = true;
        reverted.DocumentReference = new DocumentReference
        {
            ReferenceType = ReferenceType.Cancellation,
            DocumentGuid = document.DocumentGuid,
            DocumentId = document.DocumentId,
            DocumentType = document.DocumentType,
            DocumentNumber = document.DocumentNumber,
            DocumentNumberSeries = document.DocumentNumberSeries,
            DocumentBookDate = document.BookDate,
            StoreNumber = Client.StoreNumber,
            TerminalNumber = Client.TerminalNumber
        };
        reverted.Positions?.ForEach(position => position.Revert());
        reverted.Payments?.ForEach(payment => payment.Revert());
        reverted.TaxPositions?.ForEach(taxPosition => taxPosition.Revert());

        return reverted;
    }

    #region Audit log

    public AuditLogStorageProvider GetAuditLogStorageProvider()
    {
        return _auditLogStorageProvider;
    }

    /// <summary>
    /// Writes an audit log entry through the country module and into the client's audit log.
    /// With the ascending check on (the caller's wish and the module's setting), an entry older
    /// than the last stored one is not written and ignoreAsOldRecordIsPresent is set.
    /// </summary>
    public FiscalResponse AddAuditLog(AuditLogEntry auditLogEntry, bool ensureRecordDateTimeAscending, out bool ignoreAsOldRecordIsPresent)
    {
        if (auditLogEntry == null)
        {
            throw new ArgumentNullException(nameof(auditLogEntry));
        }

        // Set to false before any exit, so it only becomes true on the skip path below.
        ignoreAsOldRecordIsPresent = false;
        if (auditLogEntry.UniqueClientId == Guid.Empty)
        {
            // An entry with an empty client id is claimed for this client; any other foreign id
            // throws.
            auditLogEntry.UniqueClientId = UniqueClientId;
        }

        if (auditLogEntry.UniqueClientId != UniqueClientId)
        {
            throw new InvalidOperationException("Unique clientId of audit log entry does not match fiscal client guid.");
        }

        var validationErrors = _fiscalModule.ValidateAuditLog(auditLogEntry);
        if (validationErrors.Any(w => w.ErrorLevel == Common.Validation.ErrorLevel.Error))
        {
            throw new ValidationException("One or more audit log validation error occured: " + string.Join("; ", validationErrors.Select(s => s.ErrorText)));
        }

        // The module is called before the ordering check. Its response is returned even when the
        // entry is then not stored.
        var response = _fiscalModule.AddAuditLog(auditLogEntry, out var moduleEnsuresAscending);
        var ensureAscending = ensureRecordDateTimeAscending && moduleEnsuresAscending;

        if (ensureAscending)
        {
            var lastEntry = _auditLogStorageProvider.GetLastAuditLogEntry();
            // Only a strictly older entry is skipped. For example, if the last entry is 10:05 and
            // this one is 10:00, nothing is written and the flag is true. An entry at 10:05 would
            // still be written.
            if (lastEntry != null && lastEntry.RecordDateTime > auditLogEntry.RecordDateTime)
            {
                _logger.LogWarning("Audit log entry of {RecordDateTime} is older than the last entry of {LastRecordDateTime} and is not written.", auditLogEntry.RecordDateTime, lastEntry.RecordDateTime);
                ignoreAsOldRecordIsPresent = true;
                return response;
            }
        }

        // The same flag is passed down, so the audit log storage applies its own ordering check
        // too.
        _auditLogStorageProvider.AddAuditLog(auditLogEntry, ensureAscending);
        return response;
    }

    public FiscalResponse AddAuditLog(LogEntryType logEntryType, DateTime auditDateTime, bool ensureRecordDateTimeAscending, out bool ignoreAsOldRecordIsPresent,
        string message = "", Guid? documentGuid = null, User user = null, decimal? amount = null, string identifier = "")
    {
        return AddAuditLog(new AuditLogEntry(Client.UniqueClientId, auditDateTime, logEntryType, message, documentGuid, user, amount, identifier), ensureRecordDateTimeAscending, out ignoreAsOldRecordIsPresent);
    }

    public List<AuditLogEntry> GetAuditLog(DateTime? fromDate, DateTime? tillDate)
    {
        return _auditLogStorageProvider.GetAuditLog(fromDate, tillDate);
    }

    public AuditLogEntry GetLastAuditLogEntry()
    {
        return _auditLogStorageProvider.GetLastAuditLogEntry();
    }

    /// <summary>
    /// Document types without an own audit event are logged as DocumentTypeOther.
    /// </summary>
    private static LogEntryType _getDocumentEntryType(DocumentType documentType)
    {
        // A document type X maps to the log entry type named "DocumentTypeX" when that enum member
        // exists; otherwise it maps to DocumentTypeOther.
        return Enum.TryParse<LogEntryType>("DocumentType" + documentType, out var logEntryType) ? logEntryType : LogEntryType.DocumentTypeOther;
    }

    #endregion

    #region Cloud backup

    /// <summary>
    /// Uploads a backup file to the client's cloud backup (access licence "CloudBackup").
    /// </summary>
    public void CloudBackup(string backupFile)
    {
        // The file checks and then the credential and licence checks all run before any cloud
        // connection is opened.
        if (string.IsNullOrEmpty(backupFile))
        {
            throw new ArgumentNullException(nameof(backupFile));
        }

        if (!File.Exists(backupFile))
        {
            throw new FileNotFoundException($"File '{backupFile}' not found.", backupFile);
        }

        _ValidateCloudBackup();
        // The uploaded name is the local time as yyyyMMddHHmmss, an underscore, then the file name
        // without its folder, for example "<timestamp>_backup.zip".
        using (var cloudClient = new CloudClient(_logger, GetClientStoragePath(), _fiscalModule.CloudService?.ProxyConfiguration))
        using (var stream = cloudClient.GetDataUploadStream(_cloudApiKey, _cloudApiSecret, UniqueClientId, CloudBackupLicense, CloudBackupContainer, $"{DateTime.Now:yyyyMMddHHmmss}_{Path.GetFileName(backupFile)}"))
        using (var file = File.OpenRead(backupFile))
        {
            file.CopyTo(stream);
        }
    }

    /// <summary>
    /// Deletes the client's cloud backup of the date (all backups without a date).
    /// </summary>
    public void CloudBackupDelete(DateTime? backupDate)
    {
        _ValidateCloudBackup();
        using (var connector = new CloudConnector(_logger, _logSource, _fiscalModule.CloudService?.ProxyConfiguration))
        {
            connector.Authenticate(_cloudApiKey, _cloudApiSecret);
            // The request path joins client id, licence name and container. Without a date, no
            // query parameter is sent.
            connector.Delete($"storage/{UniqueClientId}/{CloudBackupLicense}/{CloudBackupContainer}", null, _BackupDateParameters(backupDate));
        }
    }

    /// <summary>
    /// The download address of the client's last cloud backup (up to the date).
    /// </summary>
    public string CloudRestore(DateTime? backupDate)
    {
        _ValidateCloudBackup();
        using (var connector = new CloudConnector(_logger, _logSource, _fiscalModule.CloudService?.ProxyConfiguration))
        {
            connector.Authenticate(_cloudApiKey, _cloudApiSecret);
            var url = connector.Get<string>($"storage/{UniqueClientId}/{CloudBackupLicense}/{CloudBackupContainer}/url", _BackupDateParameters(backupDate));
            // An empty or missing address from the service is treated as no backup found.
            if (string.IsNullOrEmpty(url))
            {
                throw new FileNotFoundException("No cloud backup found.");
            }

            return url;
        }
    }

    /// <summary>
    /// Downloads the client's last cloud backup (up to the date) into the folder.
    /// </summary>
    public void CloudRestore(string destinationPath, DateTime? backupDate)
    {
        if (string.IsNullOrEmpty(destinationPath))
        {
            throw new ArgumentNullException(nameof(destinationPath));
        }

        if (!Directory.Exists(destinationPath))
        {
            throw new DirectoryNotFoundException(destinationPath);
        }

        // The folder is checked before the service is asked for the address.
        var url = CloudRestore(backupDate);
        using (var cloudClient = new CloudClient(_logger, GetClientStoragePath(), _fiscalModule.CloudService?.ProxyConfiguration))
        {
            cloudClient.DownloadWithSasUrl(url, destinationPath);
        }
    }

    private const string CloudBackupLicense = "CloudBackup";
    private const string CloudBackupContainer = "Backup";

    /// <summary>
    /// Credentials are checked before the licence. Both API values must be non-empty.
    /// </summary>
    private void _ValidateCloudBackup()
    {
        if (string.IsNullOrEmpty(_cloudApiKey) || string.IsNullOrEmpty(_cloudApiSecret))
        {
            throw new InvalidOperationException("You have to call CloudConnect first or you have not supplied cloudApiKey/cloudApiSecret.");
        }

        if (!Client.HasAccessLicense(CloudBackupLicense))
        {
            throw new LicenseException("No license for CloudBackup found.");
        }
    }

    private static RestSharp.Parameter[] _BackupDateParameters(DateTime? backupDate)
    {
        // The "O" round-trip format sends the date as ISO 8601 text, including fractions and
        // offset information.
        return backupDate.HasValue
            ? new[] { new RestSharp.Parameter("backupDate", backupDate.Value.ToString("O"), RestSharp.ParameterType.QueryString) }
            : Array.Empty<RestSharp.Parameter>();
    }

    #endregion

    #region Static helpers

    /// <summary>
    /// The country properties of a fiscal country.
    /// </summary>
    public static IFiscalCountryProperties GetFiscalCountryProperties(FiscalCountry fiscalCountry)
    {
        return FiscalCountryPropertiesBase<RequiredAttribute>.GetFiscalCountryProperties(fiscalCountry);
    }

    // Secrets that protect a client's keys are derived from its id, one per purpose.
    public static string GetCertificateSecHelper(Guid uniqueClientId) => $"!${uniqueClientId}CERTIFICATE_SECRET_PLACEHOLDER";

    public static string GetExternalCertificateKeySecHelper(Guid uniqueClientId) => $"!${uniqueClientId}EXTERNAL_CERTIFICATE_SECRET_PLACEHOLDER";

    public static string GetParameterSecHelper(Guid uniqueClientId) => $"!${uniqueClientId}PARAMETER_SECRET_PLACEHOLDER";

    #endregion
}
