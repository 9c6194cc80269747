/*
 * Keeps one TrustedFiscalModule per client id. Each module is created on demand through a
 * FiscalModulCreator and stored in the shared status-report cache. GetTrustedFiscalModule is the
 * single way in: cached modules come back at once, and missing ones are built under a per-client
 * lock. RestartFiscalModule drops the cached module, builds a replacement through the same path
 * and disposes the old one only afterwards. UpdateClient saves client changes through
 * FiscalModuleManagement and then restarts the module. A client marked as moved to cloud is
 * refused unless the caller passes moveToCloud.
 */
using System;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using NorleZo.Common;
using NorleZo.FiscalService.Base;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.ClientStatus;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.AuditLog;

namespace NorleZo.FiscalService
{
    public sealed class TrustedFiscalModuleService : ITrustedFiscalModuleService
    {
        #region fields

        private readonly FiscalModulCreator _creator;
        private readonly ILogger _logger;
        private readonly FileConfigurationProvider _configurationProvider;
        private readonly ProxyConfiguration _proxyConfiguration;
        private readonly IClientStatusReporter _clientStatusReporter;
        private readonly ICacheWithStatusReportInvoke _cacheWithStatusReportInvoke;
        private readonly IMonitoringClient _monitoringClient;
        /// <summary>
        /// Holds one lock object per client id. Entries are added here and never removed, so the
        /// dictionary grows with the number of distinct ids seen.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, object> _createLocks = new System.Collections.Concurrent.ConcurrentDictionary<Guid, object>();
        #endregion

        #region constructor

        /// <summary>
        /// cloudService and iotService are not null-checked and go straight to the creator. Startup
        /// passes no proxyConfiguration, so it is null there.
        /// </summary>
        public TrustedFiscalModuleService(FileConfigurationProvider configurationProvider,
            ILogger logger,
            CloudService cloudService,
            IotService iotService,
            IClientStatusReporter clientStatusReporter,
            ICacheWithStatusReportInvoke cacheWithStatusReportInvoke,
            IMonitoringClient monitoringClient,
            ProxyConfiguration proxyConfiguration = null)
        {
            if (configurationProvider == null)
            {
                throw new ArgumentNullException(nameof(configurationProvider));
            }

            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _clientStatusReporter = clientStatusReporter ?? throw new ArgumentNullException(nameof(clientStatusReporter));
            _cacheWithStatusReportInvoke = cacheWithStatusReportInvoke ?? throw new ArgumentNullException(nameof(cacheWithStatusReportInvoke));
            // Passing RestartFiscalModule as a delegate lets code inside the creator restart a
            // client's module through this service.
            _creator = new FiscalModulCreator(configurationProvider, logger, cloudService, iotService, clientStatusReporter, proxyConfiguration, RestartFiscalModule);
            _configurationProvider = configurationProvider;
            _proxyConfiguration = proxyConfiguration;
            _monitoringClient = monitoringClient ?? throw new ArgumentNullException(nameof(monitoringClient));
        }

        #endregion

        public IClientStatusReporter ClientStatusReporter => _clientStatusReporter;

        #region methods

        /// <summary>
        /// Creates or retrieves a trusted fiscal module for a client. If Client is moved to cloud fiscal module is returned to only support shifts report
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <param name="moveToCloud"></param>
        /// <returns></returns>
        public TrustedFiscalModule GetTrustedFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "", bool moveToCloud = false)
        {
            // An empty Guid is rejected with ArgumentNullException.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            TrustedFiscalModule result;
            // Fast path without locking: a cached module is returned after the cloud and
            // credential checks.
            if (_cacheWithStatusReportInvoke.TryGetValue(uniqueClientId, out result))
            {
                // A moved client is served only when moveToCloud is true.
                if (result.FiscalClient.MovedToCloud && !moveToCloud)
                {
                    throw new InvalidOperationException("Client was moved to cloud, no operations possible!");
                }

                // Credentials are applied only when both key and secret are non-empty; a lone key
                // or secret is ignored. A cached module reconnects on every call that supplies
                // both.
                if (!(string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret)))
                {
                    result.CloudConnect(cloudApiKey, cloudApiSecret);
                }

                return result;
            }

            // Different clients are created in parallel, while concurrent calls for the same
            // client wait here.
            lock (_createLocks.GetOrAdd(uniqueClientId, _ => new object()))
            {
                // Another thread may have finished creating the module while this one waited. The
                // recursive call then takes the fast path so the cloud and credential checks still
                // apply; the Monitor lock is re-entrant, so holding it is harmless.
                if (_cacheWithStatusReportInvoke.TryGetValue(uniqueClientId, out result))
                {
                    return GetTrustedFiscalModule(uniqueClientId, cloudApiKey, cloudApiSecret, moveToCloud);
                }

                // The audit log lives under the client's data path, receives the credentials even
                // when they are empty, and logs to a null logger.
                var auditLogStorageProvider = new LocalAuditLogStorageProvider(
                    TrustedFiscalModule.GetStaticStandardLocalClientDataPath(uniqueClientId),
                    cloudApiKey,
                    cloudApiSecret,
                    uniqueClientId,
                    NullLogger.Instance);

                // The creator may return null. The method then returns null without caching
                // anything, so the next call tries again.
                var createdModule = _creator.CreateFiscalModuleForClient(
                    uniqueClientId,
                    new LocalFiscalDataStorageProvider(_logger, uniqueClientId, _monitoringClient, TrustedFiscalModule.GetStaticStandardLocalStorePath()),
                    auditLogStorageProvider,
                    cloudApiKey,
                    cloudApiSecret);

                if (createdModule != null)
                {
                    if (createdModule.FiscalClient.MovedToCloud && !moveToCloud)
                    {
                        // The refused module is disposed before throwing and never cached.
                        createdModule.Dispose();
                        throw new InvalidOperationException("Client was moved to cloud, no operations possible!");
                    }

                    if (!(string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret)))
                    {
                        // Credentials are stored on the implementation before the module connects
                        // with them.
                        createdModule.ModulImplementation.SetCloudCredentials(cloudApiKey, cloudApiSecret);
                        createdModule.CloudConnect(cloudApiKey, cloudApiSecret);
                    }

                    // While the lock is held, no other call of this method can add the same id
                    // between the check above and this point.
                    _cacheWithStatusReportInvoke.TryAdd(uniqueClientId, createdModule);
                    return createdModule;
                }

                return null;
            }
        }

        /// <summary>
        /// Creates a fresh FiscalModuleManagement for each update, built from the service's
        /// configuration provider, status reporter and proxy settings.
        /// </summary>
        public void UpdateClient(FiscalClient client, string cloudApiKey = "", string cloudApiSecret = "")
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var mgr = new FiscalModuleManagement(
                _logger,
                _configurationProvider,
                _clientStatusReporter,
                "",
                _proxyConfiguration);

            // The client is saved first so the restarted module starts from the updated data.
            mgr.UpdateClient(client, cloudApiKey, cloudApiSecret);
            RestartFiscalModule(client.UniqueClientId, cloudApiKey, cloudApiSecret, false); // invokes is configuration push -> refresh is enforced in config push
        }

        // invokes is configuration push -> refresh is enforced in config push
        public void RestartFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "", bool isConfigurationPush = false)
        {
            // An empty Guid is rejected with ArgumentNullException, as in GetTrustedFiscalModule.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            // Removing the entry first forces the call below to build a new module instead of
            // returning the cached one.
            _cacheWithStatusReportInvoke.TryRemove(uniqueClientId, out TrustedFiscalModule prevModule);
            // moveToCloud stays false here, so a client marked as moved to cloud causes an
            // exception instead of a new module.
            var module = GetTrustedFiscalModule(uniqueClientId, cloudApiKey, cloudApiSecret);

            if (isConfigurationPush)
            {
                if (module == null)
                {
                    // If creation failed, the previous module, if one was cached, reports the
                    // failed push with a message.
                    prevModule?.SendPushConfigurationFinished("Cannot create Trusted Fiscal Module after configuration push");
                }
                else
                {
                    module.SendPushConfigurationFinished();
                }
            }

            // The old module is disposed only after the replacement exists and the push result was
            // sent, so it can still report a failure.
            prevModule?.Dispose();
        }

        /// <summary>
        /// Returns whatever the constructor received, which is null when no proxy configuration was
        /// given.
        /// </summary>
        public ProxyConfiguration ProxyConfiguration => _proxyConfiguration;

        public FileConfigurationProvider ConfigurationProvider => _configurationProvider;
        #endregion
    }
}
