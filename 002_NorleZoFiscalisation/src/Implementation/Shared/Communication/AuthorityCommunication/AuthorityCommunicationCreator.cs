using Microsoft.Extensions.Logging;
using NorleZo.Cloud.AzureBlob.Common;
using NorleZo.Cloud.Shared.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudStorage;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Helpers;
using NorleZo.Fiscalisation.Storage;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication
{
    /// <summary>
    /// Provides global access to authority communication facilities.
    /// </summary>
    internal static class AuthorityCommunicationCreator
    {
        /// <summary>
        /// Creates fiscalization authority communication object.
        /// </summary>
        /// <typeparam name="TResult">Processed response type from authorities</typeparam>
        /// <param name="logger">ILogger</param>
        /// <param name="clientStoragePath">
        /// Client storage path or <see langword="null" />
        /// (string.empty does not work) if data is cloud-based.
        /// </param>
        /// <param name="storageProvider">Provider object</param>
        /// <param name="client">Client object: information to bind to authority communication operations</param>
        /// <param name="cloudApiKey">API key used for authentication with cloud</param>
        /// <param name="cloudApiSecret">API secret used for authentication with cloud</param>
        /// <param name="cloudService">Cloud service object used for cloud communication</param>
        /// <param name="countryImplementationAction">Country specific implementation to all to handle country protocol communication</param>
        /// <returns>Initialized fiscalization authority communication</returns>
        internal static IAuthorityCommunication<TResult> CreateAuthorityCommunication<TResult>(
            ILogger logger,
            FiscalClient client,
            FiscalDataStorageProvider storageProvider,
            string clientStoragePath,
            string cloudApiKey,
            string cloudApiSecret,
            CloudService cloudService,
            Func<IAuthorityCommunicationStorage, IAuthorityCommunicationCountryImplementation<TResult, object>> countryImplementationAction
            ) where TResult : class
        {
            // Checked here before storage is built, so a missing argument fails without creating
            // any files or connections.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (storageProvider == null)
            {
                throw new ArgumentNullException(nameof(storageProvider));
            }

            if (countryImplementationAction == null)
            {
                throw new ArgumentNullException(nameof(countryImplementationAction));
            }

            var storage = _CreateCommunicationStorage(logger, client, storageProvider, clientStoragePath, cloudApiKey, cloudApiSecret, cloudService);
            // The country implementation is built from the same storage instance the communication
            // uses, so both share one queue.
            return new AuthorityCommunication<TResult>(storage, countryImplementationAction(storage), logger);
        }

        /// <summary>
        /// Creates fiscalization authority communication object to be used in asynchronous
        /// mode.
        /// </summary>
        /// <typeparam name="TIntermediateResult">
        /// Communication object type used during request an
        /// response from authorities
        /// </typeparam>
        /// <typeparam name="TResult">Processed response type from authorities</typeparam>
        /// <param name="logger">ILogger</param>
        /// <param name="clientStoragePath">
        /// Client storage path or <see langword="null" />
        /// (string.empty does not work) if data is cloud-based.
        /// </param>
        /// <param name="storageProvider">Provider object</param>
        /// <param name="client">Client object: information to bind to authority communication operations</param>
        /// <param name="cloudApiKey">API key used for authentication with cloud</param>
        /// <param name="cloudApiSecret">API secret used for authentication with cloud</param>
        /// <param name="cloudService">Cloud service object used for cloud communication</param>
        /// <param name="documentSendIntervalInMilliSeconds">Time interval worker uses to send documents to authorities</param>
        /// <param name="authorityResponsePollIntervalInMilliSeconds">
        /// Time interval worker uses to poll for responses
        /// from authorities
        /// </param>
        /// <param name="countryImplementationAction">Country specific implementation to all to handle country protocol communication</param>
        /// <returns>Initialized fiscalization authority communication</returns>
        internal static IAuthorityCommunication<TResult> CreateAsyncAuthorityCommunication<TResult, TIntermediateResult>(
                    ILogger logger,
                    FiscalClient client,
                    FiscalDataStorageProvider storageProvider,
                    string clientStoragePath,
                    string cloudApiKey,
                    string cloudApiSecret,
                    CloudService cloudService,
                    TimeSpan documentSendIntervalInMilliSeconds,
                    TimeSpan authorityResponsePollIntervalInMilliSeconds,
                    Func<IAuthorityCommunicationStorage, IAsyncAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>> countryImplementationAction
            ) where TResult : class where TIntermediateResult : class
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (storageProvider == null)
            {
                throw new ArgumentNullException(nameof(storageProvider));
            }

            if (countryImplementationAction == null)
            {
                throw new ArgumentNullException(nameof(countryImplementationAction));
            }

            // Asynchronous mode runs a background worker over local storage only; cloud storage is
            // rejected before anything is created.
            if (storageProvider.FiscalModuleEnvironment == FiscalModuleEnvironment.Cloud)
            {
                throw new NotSupportedException("Asynchronous processing is not supported in cloud environment");
            }
            var storage = _CreateCommunicationStorage(logger, client, storageProvider, clientStoragePath, cloudApiKey, cloudApiSecret, cloudService);
            // The worker name includes the client id so workers of different clients can be told
            // apart.
            return new AsyncAuthorityCommunication<TResult, TIntermediateResult>(storage, countryImplementationAction(storage), logger, documentSendIntervalInMilliSeconds, authorityResponsePollIntervalInMilliSeconds, $"ComWorker_{client.UniqueClientId}", cloudApiKey, cloudApiSecret);
        }

        private static IAuthorityCommunicationStorage _CreateCommunicationStorage(ILogger logger, FiscalClient client, FiscalDataStorageProvider storageProvider, string clientStoragePath, string cloudApiKey, string cloudApiSecret, CloudService cloudService)
        {
            switch (storageProvider.FiscalModuleEnvironment)
            {
                case FiscalModuleEnvironment.Local:
                    // Local storage needs a real path; an empty string is treated the same as null
                    // and rejected.
                    if (string.IsNullOrEmpty(clientStoragePath))
                    {
                        throw new ArgumentNullException(nameof(clientStoragePath));
                    }

                    // The cloud service is required even for local storage, as the licensing and
                    // cloud helpers are built with it.
                    if (cloudService == null)
                    {
                        throw new ArgumentNullException(nameof(cloudService));
                    }

                    return new LocalAuthorityCommunicationStorage(logger, clientStoragePath, client, cloudApiKey, cloudApiSecret, new AuthorityCommunicationLicensingHelper(), new AuthorityCommunicationCloudServiceHelper(cloudService));

                case FiscalModuleEnvironment.Cloud:
                    // Cloud storage keeps documents on the server registered under the Permanent
                    // name; that entry must exist in CloudServers.
                    var permanentServerExists = storageProvider.CloudServers != null && storageProvider.CloudServers.ContainsKey(CloudServerName.Permanent.ToString());

                    if (!permanentServerExists)
                    {
                        // The message is passed as the parameter name of ArgumentNullException, so
                        // it appears there rather than as the message text.
                        throw new ArgumentNullException("Cloudserver for Permanent Storage not configured!");
                    }

                    if (string.IsNullOrEmpty(storageProvider.CloudDbConnectionString))
                    {
                        throw new ArgumentNullException(nameof(storageProvider.CloudDbConnectionString));
                    }

                    // Cloud storage keeps its queue in a SQL database reached through this
                    // connection string; the client path is not used.
                    var cloudDataProvider = new SqlAuthorityCommunicationStoreDataProvider(logger, storageProvider.CloudDbConnectionString);
                    return new CloudAuthorityCommunicationStorage(logger, client.UniqueClientId, cloudDataProvider, storageProvider.CloudServers[CloudServerName.Permanent.ToString()]);

                default:
                    // We implement only local and cloud environment for authorities
                    throw new NotImplementedException("Only local/cloud environment implemented.");
            }
        }
    }
}
