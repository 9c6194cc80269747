/*
 * Manages the fiscal clients kept by a configuration provider. Clients can be created, updated,
 * deleted and listed locally. They can be created or replaced from their cloud configuration,
 * registered in the cloud with licences, and copied to and from zip backups with their data
 * folder. New clients go through _PrepareNewClient, which assigns an id, validates and refuses an
 * existing id. Updates preserve the values the service keeps through PreserveValues. Cloud work
 * authenticates a CloudConnector with the given key and secret. It then resolves the licence
 * consumer if needed, downloads the client and finally writes to the provider. A client's data
 * folder is the storage base path joined with its id.
 */
using System.ComponentModel.DataAnnotations;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.ClientStatus;
using RestSharp;
using Parameter = RestSharp.Parameter;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Creates, updates, deletes, lists, backs up and restores fiscal clients on a configuration
    /// provider, locally or from the fiscal cloud.
    /// </summary>
    public class FiscalModuleManagement : LoggingBase
    {
        /// <summary>
        /// Backup layout: one entry with the client's JSON, then the client's data files under
        /// "data/" with their paths relative to the data folder.
        /// </summary>
        private const string BackupClientEntry = "fiscalclient.json";
        private const string BackupDataFolder = "data/";

        private readonly ConfigurationProviderBase _configurationProvider;
        private readonly IClientStatusReporter _clientStatusReporter;
        /// <summary>
        /// Each client's files lie in a subfolder named by its id, e.g. base/3f2a....
        /// </summary>
        private readonly string _storageBasePath;
        private readonly ProxyConfiguration _proxyConfiguration;

        /// <param name="logger">The logger.</param>
        /// <param name="configurationProvider">Where the clients are kept.</param>
        /// <param name="storageBasePath">Folder of the clients' data; empty for the standard local store.</param>
        /// <param name="proxyConfiguration">Optional web proxy for the cloud.</param>
        public FiscalModuleManagement(ILogger logger, ConfigurationProviderBase configurationProvider, string storageBasePath = "", ProxyConfiguration proxyConfiguration = null)
            : this(logger, configurationProvider, null, storageBasePath, proxyConfiguration)
        {
        }

        /// <summary>
        /// A null logger is refused before it reaches the base class, and a null provider is
        /// refused here. The status reporter may be null.
        /// </summary>
        public FiscalModuleManagement(ILogger logger, ConfigurationProviderBase configurationProvider, IClientStatusReporter clientStatusReporter, string storageBasePath = "", ProxyConfiguration proxyConfiguration = null)
            : base(logger ?? throw new ArgumentNullException(nameof(logger)), nameof(FiscalModuleManagement))
        {
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            _clientStatusReporter = clientStatusReporter;
            // An empty or null path falls back to the standard local store path of
            // TrustedFiscalModule.
            _storageBasePath = string.IsNullOrEmpty(storageBasePath) ? TrustedFiscalModule.GetStaticStandardLocalStorePath() : storageBasePath;
            _proxyConfiguration = proxyConfiguration;
        }

        #region Clients

        /// <summary>
        /// Validates and adds a new client.
        /// </summary>
        /// <exception cref="ValidationException">The client has validation errors.</exception>
        /// <exception cref="ArgumentException">A client with the id, or with the company, store and terminal, exists.</exception>
        public void CreateClient(FiscalClient client)
        {
            // Checks run before anything is stored, so a refused client leaves the provider
            // unchanged.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // May assign a new UniqueClientId to the caller's object, and the caller sees that id
            // afterwards.
            _PrepareNewClient(client);

            // A second duplicate check applies to the same licence consumer, store and terminal.
            // It is only made when the client has a LicenseConsumerId.
            if (client.LicenseConsumerId != Guid.Empty && _configurationProvider.ClientExists(client.LicenseConsumerId, client.StoreNumber, client.TerminalNumber))
            {
                throw new ArgumentException($"Client with store number '{client.StoreNumber}' and terminal number '{client.TerminalNumber}' already exists.");
            }

            _configurationProvider.CreateClient(client);
            _logger.LogInformation("Client {ClientId} created.", client.UniqueClientId);
        }

        /// <summary>
        /// Validates and updates an existing client; values kept by the service (e.g. the
        /// initialization date) are preserved. With cloud credentials the country configuration is
        /// also updated in the cloud.
        /// </summary>
        /// <exception cref="KeyNotFoundException">The client does not exist.</exception>
        public void UpdateClient(FiscalClient client, string cloudApiKey = "", string cloudApiSecret = "")
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // Resolved before validation, so an unknown id throws KeyNotFoundException even for an
            // invalid client.
            var existingClient = GetClient(client.UniqueClientId) ?? throw new KeyNotFoundException($"Client with id '{client.UniqueClientId}' not found.");
            // Validated as an existing client, with isNewClient false.
            _ValidateClient(client, false);

            // If the caller edited the very instance the provider returned, there is nothing
            // separate to preserve from, so the copy is skipped.
            if (!ReferenceEquals(existingClient, client))
            {
                client.PreserveValues(existingClient);
                // The country configuration's values are carried over only when both the old and
                // the new client have one.
                if (existingClient.FiscalModulImplementationConfiguration != null)
                {
                    client.FiscalModulImplementationConfiguration?.PreserveValues(existingClient.FiscalModulImplementationConfiguration);
                }
            }

            // The local update is stored before the cloud call, so a failing cloud update leaves
            // the local change in place.
            _configurationProvider.UpdateClient(client);

            // The cloud is contacted only when both key and secret are non-empty and the client
            // has a country configuration.
            if (!string.IsNullOrEmpty(cloudApiKey) && !string.IsNullOrEmpty(cloudApiSecret) && client.FiscalModulImplementationConfiguration != null)
            {
                using (var connector = new CloudConnector(_logger, _logSource, _proxyConfiguration))
                {
                    connector.Authenticate(cloudApiKey, cloudApiSecret);
                    client.FiscalModulImplementationConfiguration.UpdateCloudConfiguration(client.UniqueClientId, connector);
                }
            }
        }

        public void DeleteClient(Guid clientId)
        {
            _configurationProvider.DeleteClient(clientId);
            _logger.LogInformation("Client {ClientId} deleted.", clientId);
        }

        /// <summary>
        /// The client, or null if it does not exist.
        /// </summary>
        public FiscalClient GetClient(Guid clientId)
        {
            // Returns null for an unknown id; UpdateClient, UpdateClientByCloud and BackupClient
            // turn that into KeyNotFoundException.
            return _configurationProvider.TryGetClientConfiguration(clientId, out var client) ? client : null;
        }

        public List<FiscalClient> GetClients()
        {
            return _configurationProvider.GetFiscalClients().ToList();
        }

        public bool ClientExists(Guid clientId)
        {
            return _configurationProvider.ClientExists(clientId);
        }

        /// <summary>
        /// The id of the client of a company (by one of its identifications), store and terminal.
        /// </summary>
        public Guid? GetClientId(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber)
        {
            if (companyIdentification == null)
            {
                throw new ArgumentNullException(nameof(companyIdentification));
            }

            // Scans all clients. Store and terminal numbers must match exactly. The company
            // matches when any of the client's identifications has the same type and value, and a
            // client without identifications never matches. Returns the first hit or null.
            return GetClients().FirstOrDefault(f => f.StoreNumber == storeNumber && f.TerminalNumber == terminalNumber
                                                    && (f.CompanyIdentification?.Any(a => a.Type == companyIdentification.Type && a.Identification == companyIdentification.Identification) ?? false))
                ?.UniqueClientId;
        }

        #endregion

        #region Clients from the cloud

        /// <summary>
        /// Creates the client configured in the cloud for the company, store and terminal.
        /// </summary>
        public Guid CreateClientByCloud(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            // The licence consumer lookup is passed as a function so that it runs on the connector
            // authenticated inside _CreateOrRestoreByCloud.
            return _CreateOrRestoreByCloud(connector => _GetLicenseConsumerId(connector, companyIdentification), storeNumber, terminalNumber, cloudApiKey, cloudApiSecret, false);
        }

        /// <summary>
        /// Creates the client configured in the cloud for the licence consumer, store and terminal.
        /// </summary>
        public Guid CreateClientByCloud(Guid licenseConsumerId, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            // The id is known, so the connector is ignored and no lookup call is made.
            return _CreateOrRestoreByCloud(_ => licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret, false);
        }

        /// <summary>
        /// Like CreateClientByCloud, but an existing client is replaced by the cloud's configuration.
        /// </summary>
        public Guid RestoreClientByCloud(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            // Same path as creation, but replaceExisting is true.
            return _CreateOrRestoreByCloud(connector => _GetLicenseConsumerId(connector, companyIdentification), storeNumber, terminalNumber, cloudApiKey, cloudApiSecret, true);
        }

        public Guid RestoreClientByCloud(Guid licenseConsumerId, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            // Same as the overload above with a known licence consumer id, with no lookup call.
            return _CreateOrRestoreByCloud(_ => licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret, true);
        }

        /// <summary>
        /// Registers a new client with its access licences in the cloud and creates it locally with
        /// the licence token the cloud issues.
        /// </summary>
        public Guid CreateClientWithCloud(FiscalClient client, List<string> licenses, string cloudApiKey, string cloudApiSecret)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // Both a null and an empty licence list are refused with ArgumentNullException.
            if (licenses == null || licenses.Count == 0)
            {
                throw new ArgumentNullException(nameof(licenses));
            }

            // Runs before the cloud is contacted, so an invalid or duplicate client is never
            // registered there.
            _PrepareNewClient(client);

            using (var connector = new CloudConnector(_logger, _logSource, _proxyConfiguration))
            {
                connector.Authenticate(cloudApiKey, cloudApiSecret);
                // The order is register the terminal, fetch the licence token for its id, then
                // push the country configuration. The client is stored locally only after all
                // three calls return, so an exception in any of them leaves the provider
                // untouched.
                connector.Post<string>($"masterdata/terminals/{client.UniqueClientId}", new { FiscalClient = client, Licenses = licenses });
                client.LicenseKey = connector.Get<string>($"licensing/token/{client.UniqueClientId}");
                client.FiscalModulImplementationConfiguration?.UpdateCloudConfiguration(client.UniqueClientId, connector);
            }

            _configurationProvider.CreateClient(client);
            return client.UniqueClientId;
        }

        /// <summary>
        /// Replaces the client's configuration by the cloud's (values kept by the service are
        /// preserved); null when the cloud has none.
        /// </summary>
        public FiscalClient UpdateClientByCloud(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            // Reads the local client first because its licence consumer, store and terminal
            // address the cloud lookup.
            var existingClient = GetClient(clientId) ?? throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            using (var connector = new CloudConnector(_logger, _logSource, _proxyConfiguration))
            {
                connector.Authenticate(cloudApiKey, cloudApiSecret);
                // The licence token is not requested here. The existing one is reused below when
                // the cloud JSON brings none.
                var cloudClient = DownloadFiscalClientFromCloud(connector, existingClient.LicenseConsumerId, existingClient.StoreNumber, existingClient.TerminalNumber, false, _logger, FiscalModuleEnvironment.Local);
                if (cloudClient == null)
                {
                    return null;
                }

                // Stops a configuration filed under the same store and terminal but a different
                // client id from overwriting this client.
                if (cloudClient.UniqueClientId != clientId)
                {
                    throw new InvalidOperationException($"Cloud configuration belongs to client '{cloudClient.UniqueClientId}', not to '{clientId}'.");
                }

                // The service-kept values and the licence key come from the local client, and
                // everything else comes from the cloud.
                cloudClient.PreserveValues(existingClient);
                cloudClient.LicenseKey ??= existingClient.LicenseKey;
                _configurationProvider.UpdateClient(cloudClient);
                return cloudClient;
            }
        }

        /// <summary>
        /// The client's configuration kept in the cloud, or null when there is none.
        /// </summary>
        /// <param name="withLicenseKey">Also fetch the client's licence token.</param>
        public static FiscalClient DownloadFiscalClientFromCloud(CloudConnector cloudConnector, Guid licenseConsumerId, string storeNumber, string terminalNumber,
            bool withLicenseKey, ILogger logger, FiscalModuleEnvironment fiscalModuleEnvironment)
        {
            if (cloudConnector == null)
            {
                throw new ArgumentNullException(nameof(cloudConnector));
            }

            // Builds a GET of the form
            // configuration/clients/{licenseConsumerId}?storeNumber=...&terminalNumber=...&environment=Local,
            // with the environment enum written by name.
            var json = cloudConnector.Get<string>($"configuration/clients/{licenseConsumerId}",
                new Parameter("storeNumber", storeNumber, ParameterType.QueryString),
                new Parameter("terminalNumber", terminalNumber, ParameterType.QueryString),
                new Parameter("environment", fiscalModuleEnvironment.ToString(), ParameterType.QueryString));
            // A null or empty body means the cloud has no configuration. This is logged as a
            // warning only when a logger is given.
            if (string.IsNullOrEmpty(json))
            {
                logger?.LogWarning("No client configuration in the cloud for store {StoreNumber}, terminal {TerminalNumber}.", storeNumber, terminalNumber);
                return null;
            }

            // Uses the same settings as the backups, so enums are read by name.
            var fiscalClient = JsonConvert.DeserializeObject<FiscalClient>(json, GetFiscalClientJsonSerializerSettings());
            // The token is fetched by the id that was read from the cloud JSON, not by any local
            // id.
            if (fiscalClient != null && withLicenseKey)
            {
                fiscalClient.LicenseKey = cloudConnector.Get<string>($"licensing/token/{fiscalClient.UniqueClientId}");
            }

            return fiscalClient;
        }

        #endregion

        #region Backup

        /// <summary>
        /// Writes the client's configuration and data folder into a zip file; with removeClient
        /// the client is deleted afterwards.
        /// </summary>
        public void BackupClient(Guid clientId, string filename, CloudService cloudService, bool removeClient = false)
        {
            // The file name is checked before the client is looked up.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            var client = GetClient(clientId) ?? throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            // A client without a data folder is still backed up, with only its configuration.
            var dataPath = Path.Combine(_storageBasePath, clientId.ToString());

            // File.Create replaces an existing file of that name.
            using (var zipOutputStream = new ZipOutputStream(File.Create(filename)))
            {
                // The configuration entry is written first. RestoreClient finds it by name, not by
                // position.
                zipOutputStream.PutNextEntry(new ZipEntry(BackupClientEntry) { DateTime = DateTime.Now });
                var clientJson = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(client, GetFiscalClientJsonSerializerSettings()));
                zipOutputStream.Write(clientJson, 0, clientJson.Length);
                zipOutputStream.CloseEntry();

                // Every file in all subfolders is included.
                if (Directory.Exists(dataPath))
                {
                    foreach (var file in Directory.GetFiles(dataPath, "*", SearchOption.AllDirectories))
                    {
                        // For example, base/id/sub/a.dat becomes "data/sub/a.dat". Backslashes are
                        // turned into slashes so that restore's "data/" prefix and path checks
                        // work on any platform.
                        var entryName = BackupDataFolder + Path.GetRelativePath(dataPath, file).Replace("\\", "/");
                        zipOutputStream.PutNextEntry(new ZipEntry(entryName) { DateTime = File.GetLastWriteTime(file) });
                        // FileShare.ReadWrite lets a file be read while another handle still has
                        // it open for writing.
                        using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fileStream.CopyTo(zipOutputStream);
                        }

                        zipOutputStream.CloseEntry();
                    }
                }
            }

            _logger.LogInformation("Client {ClientId} backed up to '{Filename}'.", clientId, filename);
            // The client is deleted only after the zip has been closed. An exception while writing
            // stops before deletion.
            if (removeClient)
            {
                DeleteClient(clientId);
            }
        }

        /// <summary>
        /// Restores a client from a backup zip file; an existing client is only replaced with
        /// overWrite set.
        /// </summary>
        public Guid RestoreClient(string filename, CloudService cloudService, bool overWrite = false)
        {
            // A missing file is reported before the zip library is touched.
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException($"File '{filename}' not found.", filename);
            }

            using (var zipFile = new ZipFile(filename))
            {
                // A zip without the configuration entry is refused as no client backup.
                var clientEntry = zipFile.GetEntry(BackupClientEntry) ?? throw new InvalidDataException($"'{filename}' is no client backup.");
                FiscalClient client;
                using (var reader = new StreamReader(zipFile.GetInputStream(clientEntry)))
                {
                    client = JsonConvert.DeserializeObject<FiscalClient>(reader.ReadToEnd(), GetFiscalClientJsonSerializerSettings());
                }

                // The id in the backup decides between create and replace, not the file name.
                var exists = _configurationProvider.ClientExists(client.UniqueClientId);
                if (exists && !overWrite)
                {
                    throw new ArgumentException($"Client with id '{client.UniqueClientId}' already exists.");
                }

                var dataPath = Path.Combine(_storageBasePath, client.UniqueClientId.ToString());
                // Entries that are not files, or lie outside "data/", are skipped, and so is the
                // configuration entry.
                foreach (ZipEntry entry in zipFile)
                {
                    if (!entry.IsFile || !entry.Name.StartsWith(BackupDataFolder))
                    {
                        continue;
                    }

                    // The "data/" prefix is removed and the rest resolved against the client's
                    // folder.
                    var target = Path.GetFullPath(Path.Combine(dataPath, entry.Name.Substring(BackupDataFolder.Length)));
                    // The separator is added so that a sibling folder such as base/id-x cannot
                    // pass as inside base/id. An entry like "data/../x.dat" resolves to base/x.dat
                    // and is refused. Files written from earlier entries remain on disk.
                    if (!target.StartsWith(Path.GetFullPath(dataPath) + Path.DirectorySeparatorChar))
                    {
                        throw new InvalidDataException($"Backup entry '{entry.Name}' lies outside the client's folder.");
                    }

                    // Subfolders are created as needed.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Existing files are overwritten, and files already in the folder but absent
                    // from the backup are kept.
                    using (var input = zipFile.GetInputStream(entry))
                    using (var output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                }

                // The configuration is written only after every data file has been extracted, so a
                // failed extraction leaves the provider unchanged.
                if (exists)
                {
                    _configurationProvider.UpdateClient(client);
                }
                else
                {
                    _configurationProvider.CreateClient(client);
                }

                _logger.LogInformation("Client {ClientId} restored from '{Filename}'.", client.UniqueClientId, filename);
                return client.UniqueClientId;
            }
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Settings to read and write a fiscal client as JSON (enums as names, the country
        /// configuration by its fiscal country).
        /// </summary>
        public static JsonSerializerSettings GetFiscalClientJsonSerializerSettings()
        {
            var settings = new JsonSerializerSettings();
            // Enums are written and read by name, both in backups and in cloud downloads.
            settings.Converters.Add(new StringEnumConverter());
            return settings;
        }

        /// <summary>
        /// Logs each validation error at its level.
        /// </summary>
        public static void LogErrorList<TError>(ILogger logger, IEnumerable<TError> errors, string source) where TError : ValidationError
        {
            // A null logger or error list logs nothing and raises no error.
            if (logger == null || errors == null)
            {
                return;
            }

            foreach (var error in errors)
            {
                // Error and Warning map to the log levels of the same name, and any other level is
                // logged as Information.
                var level = error.ErrorLevel == ErrorLevel.Error ? LogLevel.Error : error.ErrorLevel == ErrorLevel.Warning ? LogLevel.Warning : LogLevel.Information;
                logger.Log(level, "{Source}: {ErrorLevel} {ErrorText} ({ErrorSource})", source, error.ErrorLevel, error.ErrorText, error.ErrorSource);
            }
        }

        #endregion

        private void _ValidateClient(FiscalClient client, bool isNewClient)
        {
            var errors = client.Validate(true, isNewClient);
            LogErrorList(_logger, errors, "FiscalClient");
            // Only Error-level entries block. Warnings are logged and the client passes. The
            // message joins the errors as "Source: Text; Source: Text".
            if (errors.Any(w => w.ErrorLevel == ErrorLevel.Error))
            {
                throw new ValidationException("Fiscal client has validation errors: " + string.Join("; ", errors.Where(w => w.ErrorLevel == ErrorLevel.Error).Select(s => $"{s.ErrorSource}: {s.ErrorText}")));
            }
        }

        /// <summary>
        /// Gives a new client an id if it has none, validates it and refuses an id that exists.
        /// </summary>
        private void _PrepareNewClient(FiscalClient client)
        {
            // A caller-supplied id is kept, and only an empty one is replaced.
            if (client.UniqueClientId == Guid.Empty)
            {
                client.UniqueClientId = Guid.NewGuid();
            }

            _ValidateClient(client, true);
            // The id is checked after validation, so an invalid client reports its validation
            // errors first.
            if (_configurationProvider.ClientExists(client.UniqueClientId))
            {
                throw new ArgumentException($"Client with id '{client.UniqueClientId}' already exists.");
            }
        }

        private Guid _CreateOrRestoreByCloud(Func<CloudConnector, Guid> getLicenseConsumerId, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret, bool replaceExisting)
        {
            // One connector serves authentication, the consumer lookup and the download, and it is
            // disposed at the end.
            using (var connector = new CloudConnector(_logger, _logSource, _proxyConfiguration))
            {
                connector.Authenticate(cloudApiKey, cloudApiSecret);
                var licenseConsumerId = getLicenseConsumerId(connector);
                // The licence token is fetched along with the configuration. A missing cloud
                // configuration throws KeyNotFoundException, and nothing is written.
                var client = DownloadFiscalClientFromCloud(connector, licenseConsumerId, storeNumber, terminalNumber, true, _logger, FiscalModuleEnvironment.Local)
                             ?? throw new KeyNotFoundException($"No client configured in the cloud for store '{storeNumber}' and terminal '{terminalNumber}'.");

                // The existing client is found by the cloud configuration's id, not by store and
                // terminal.
                var existingClient = GetClient(client.UniqueClientId);
                if (existingClient != null)
                {
                    if (!replaceExisting)
                    {
                        throw new ArgumentException($"Client with id '{client.UniqueClientId}' already exists.");
                    }

                    // The service-kept values come from the local client, while the licence key
                    // comes from the cloud download.
                    client.PreserveValues(existingClient);
                    _configurationProvider.UpdateClient(client);
                }
                else
                {
                    _configurationProvider.CreateClient(client);
                }

                return client.UniqueClientId;
            }
        }

        private static Guid _GetLicenseConsumerId(CloudConnector connector, CompanyIdentification companyIdentification)
        {
            if (companyIdentification == null)
            {
                throw new ArgumentNullException(nameof(companyIdentification));
            }

            // Calls GET licensing/licenseConsumerId?type=<enum name>&identification=..., and the
            // cloud's answer is read as a Guid.
            return connector.Get<Guid>("licensing/licenseConsumerId",
                new Parameter("type", companyIdentification.Type.ToString(), ParameterType.QueryString),
                new Parameter("identification", companyIdentification.Identification, ParameterType.QueryString));
        }
    }
}
