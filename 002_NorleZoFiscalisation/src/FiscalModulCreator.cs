/*
 * Builds a client's running fiscal module. It reads the client's configuration, picks the country
 * implementation by FiscalCountry and wraps it in a TrustedFiscalModule with the client's storage
 * and audit log. It then records a version change and tells the country module about a
 * configuration changed from outside. A single configuration provider serves all reads and writes.
 * Two callbacks are handed down. The country module gets one that writes its configuration back
 * into the client. The trusted module gets _UpdateMyConfiguration, which reloads the client from
 * the cloud and then calls the host's restart action. ObjectCache is static and shared by every
 * instance.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Canada;
using NorleZo.Fiscalisation.Implementation.Croatia;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Greece;
using NorleZo.Fiscalisation.Implementation.Hungary;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Lithuania;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Serbia;
using NorleZo.Fiscalisation.Implementation.Slovakia;
using NorleZo.Fiscalisation.Implementation.Slovenia;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.Fiscalisation.Implementation.Sweden;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.AuditLog;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Builds the <see cref="TrustedFiscalModule"/> of a client: the country module chosen by the
    /// client's fiscal country, around it the trusted module with the client's storage.
    /// </summary>
    public partial class FiscalModulCreator
    {
        /// <summary>
        /// Objects a host registers for the modules by name, e.g. an ISwissbitCreator under "SwissbitCreator".
        /// </summary>
        public static readonly System.Collections.Concurrent.ConcurrentDictionary<string, object> ObjectCache = new();

        /// <summary>
        /// Read for the client at each creation, and written back by the configuration callback and
        /// the version check.
        /// </summary>
        private readonly ConfigurationProviderBase _configurationProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// The cloud and IoT services are optional. They are passed to every country module as
        /// given, null included.
        /// </summary>
        private readonly CloudService _cloudService;
        private readonly IotService _iotService;
        /// <summary>
        /// May be null. It is handed to the trusted module and to the management object built in
        /// _UpdateMyConfiguration.
        /// </summary>
        private readonly IClientStatusReporter _clientStatusReporter;
        private readonly ProxyConfiguration _proxyConfiguration;
        /// <summary>
        /// May be null. A cloud configuration push then still updates the stored client, but no
        /// restart follows.
        /// </summary>
        private readonly Action<Guid, string, string, bool> _restartFiscalModule;

        /// <param name="restartFiscalModule">Restarts a client's module (client id, cloud key, secret, after a configuration push).</param>
        public FiscalModulCreator(ConfigurationProviderBase configurationProvider, ILogger logger, CloudService cloudService = null, IotService iotService = null,
            IClientStatusReporter clientStatusReporter = null, ProxyConfiguration proxyConfiguration = null, Action<Guid, string, string, bool> restartFiscalModule = null)
        {
            // Only the configuration provider and the logger are required; every other dependency
            // may stay null.
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _cloudService = cloudService;
            _iotService = iotService;
            _clientStatusReporter = clientStatusReporter;
            _proxyConfiguration = proxyConfiguration;
            _restartFiscalModule = restartFiscalModule;
        }

        /// <summary>
        /// The client's trusted module; null when the client does not exist.
        /// </summary>
        public TrustedFiscalModule CreateFiscalModuleForClient(Guid uniqueClientId, FiscalDataStorageProvider storageProvider, AuditLogStorageProvider auditLogStorageProvider,
            string cloudApiKey = "", string cloudApiSecret = "")
        {
            // An empty id is refused with ArgumentNullException rather than ArgumentException.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            if (storageProvider == null)
            {
                throw new ArgumentNullException(nameof(storageProvider));
            }

            // An unknown client gives a warning and null, not an exception, so callers must check
            // the result.
            if (!_configurationProvider.TryGetClientConfiguration(uniqueClientId, out var client))
            {
                _logger.LogWarning("Fiscal client {ClientId} not found.", uniqueClientId);
                return null;
            }

            // The country module is built first because the trusted module wraps it. An
            // unsupported country throws here, before anything is written.
            var fiscalModule = _CreateCountryModule(client, storageProvider, cloudApiKey, cloudApiSecret);
            // _UpdateMyConfiguration is passed as a method group, so it runs later with this
            // creator's provider, reporter, proxy and restart action.
            var trustedFiscalModule = new TrustedFiscalModule(client, _logger, fiscalModule, storageProvider, auditLogStorageProvider, _configurationProvider,
                _clientStatusReporter, _UpdateMyConfiguration, cloudApiKey, cloudApiSecret);

            // Runs after construction because an upgrade is carried out through the trusted
            // module. It also persists the client, so a creation can write the configuration even
            // when nothing else changed.
            _CheckVersionUpgrade(client, trustedFiscalModule);

            // A configuration changed from outside since the module last ran is announced to it.
            if (_configurationProvider.TakeClientChanged(uniqueClientId, out var manual))
            {
                // The manual flag from the provider is passed through unchanged.
                fiscalModule.ConfigurationChanged(manual);
            }

            return trustedFiscalModule;
        }

        /// <summary>
        /// The country module of the client's fiscal country; each country's module is named here
        /// once it is part of the build.
        /// </summary>
        private IFiscalModulImplementation _CreateCountryModule(FiscalClient client, FiscalDataStorageProvider storageProvider, string cloudApiKey, string cloudApiSecret)
        {
            // Writes into the same client object the trusted module holds, then stores the whole
            // client. Any other change made to that object is saved as well when a country module
            // saves its configuration.
            Action<IFiscalImplementationConfiguration> storeConfiguration = configuration =>
            {
                client.FiscalModulImplementationConfiguration = configuration;
                _configurationProvider.UpdateClient(client);
            };

            // Every case gets the same arguments. Supporting a new country means adding a case
            // here, otherwise its enum value ends in the NotSupportedException below.
            switch (client.FiscalCountry)
            {
                case FiscalCountry.NoFiscalisation:
                    return new TrustedFiscalModuleNoFiscalisation(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Germany:
                    return new TrustedFiscalModuleGermany(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Hungary:
                    return new TrustedFiscalModuleHungary(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Italy:
                    return new TrustedFiscalModuleItaly(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Lithuania:
                    return new TrustedFiscalModuleLithuania(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Spain:
                    return new TrustedFiscalModuleSpain(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Croatia:
                    return new TrustedFiscalModuleCroatia(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Bulgaria:
                    return new TrustedFiscalModuleBulgaria(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Romania:
                    return new TrustedFiscalModuleRomania(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Poland:
                    return new TrustedFiscalModulePoland(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Slovakia:
                    return new TrustedFiscalModuleSlovakia(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Sweden:
                    return new TrustedFiscalModuleSweden(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Slovenia:
                    return new TrustedFiscalModuleSlovenia(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Serbia:
                    return new TrustedFiscalModuleSerbia(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Greece:
                    return new TrustedFiscalModuleGreece(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Austria:
                    return new TrustedFiscalModuleAustria(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.France:
                    return new TrustedFiscalModuleFrance(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Denmark:
                    return new TrustedFiscalModuleDenmark(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Norway:
                    return new TrustedFiscalModuleNorway(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Portugal:
                    return new TrustedFiscalModulePortugal(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                case FiscalCountry.Canada:
                    return new TrustedFiscalModuleCanada(client, _logger, storeConfiguration, storageProvider, _cloudService, cloudApiKey, cloudApiSecret, _iotService);
                default:
                    // An unexpected FiscalCountry value fails the whole creation, and no trusted
                    // module is returned.
                    throw new NotSupportedException($"Fiscal country '{client.FiscalCountry}' is not supported.");
            }
        }

        private void _CheckVersionUpgrade(FiscalClient client, TrustedFiscalModule trustedFiscalModule)
        {
            var currentVersion = typeof(TrustedFiscalModule).Assembly.GetName().Version ?? new Version(1, 0, 0, 0);
            if (client.UsedVersion == currentVersion.ToString())
            {
                return;
            }

            if (Version.TryParse(client.UsedVersion, out var usedVersion) && usedVersion < currentVersion)
            {
                trustedFiscalModule.VersionUpgrade(usedVersion, currentVersion);
            }

            // The current version is recorded in every case that reaches here, upgrade or not, so
            // the next creation returns early.
            client.UsedVersion = currentVersion.ToString();
            _configurationProvider.UpdateClient(client);
        }

        /// <summary>
        /// A configuration pushed by the cloud: the client's configuration is fetched from the cloud
        /// and its module restarted.
        /// </summary>
        private void _UpdateMyConfiguration(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret, CommandExecutionParameter commandExecutionParameter)
        {
            // A new management object is built on each push. Its empty storage path selects the
            // standard local store path. It throws KeyNotFoundException if the client is gone, and
            // it returns null without throwing when the cloud has no configuration.
            new FiscalModuleManagement(_logger, _configurationProvider, _clientStatusReporter, "", _proxyConfiguration).UpdateClientByCloud(uniqueClientId, cloudApiKey, cloudApiSecret);
            // The restart is requested even when the cloud returned no configuration. The last
            // argument is always true here.
            _restartFiscalModule?.Invoke(uniqueClientId, cloudApiKey, cloudApiSecret, true);
        }
    }
}
