using NorleZo.Cloud.AzureBlob.Server;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace NorleZo.Cloud.AzureBlob
{
    /// <summary>
    /// Contains methods to create cloud server instance's.
    /// Instance's creates with the factory class can be stored in the factory,
    /// this allows to use an instance of ICloudServerFactory be used in some sort of
    /// dependency injection that allows to configure multiple servers in
    /// one project.
    /// </summary>
    public class CloudServerFactory
    {
        /// <summary>
        /// Not synchronised, so adding servers concurrently with lookups is not thread-safe.
        /// </summary>
        private Dictionary<string, ICloudServer> _cloudServers = new Dictionary<string, ICloudServer>();
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new CloudServerFactory class.
        /// </summary>
        /// <param name="logger">instance of an Microsoft ILogger</param>
        public CloudServerFactory(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Creates and store an azure cloud server instance.
        /// </summary>
        /// <param name="name">name to store the instance with.</param>
        /// <param name="serviceUrl">the azure service url</param>
        /// <param name="accountName">azure storage account name</param>
        /// <param name="accountKey">azure storage account key</param>
        /// <param name="configuration">some configuration to set (optional)</param>
        public ICloudServer CreateAndAddAzureServer(string name, string serviceUrl, string accountName, string accountKey, Server.BlobConfiguration configuration = null)
        {
            var cloudServer = CreateAzureServer(serviceUrl, accountName, accountKey, configuration);

            // Dictionary.Add throws on a duplicate or null name, so each name can be registered
            // only once.
            _cloudServers.Add(name, cloudServer);
            return cloudServer;
        }

        /// <summary>
        /// Creates an azure cloud server instance.
        /// </summary>
        /// <param name="serviceUrl">the azure service url</param>
        /// <param name="accountName">azure storage account name</param>
        /// <param name="accountKey">azure storage account key</param>
        /// <param name="configuration">some configuration to set (optional)</param>
        public ICloudServer CreateAzureServer(string serviceUrl, string accountName, string accountKey, Server.BlobConfiguration configuration = null)
        {
            // Returns a new instance every call and never stores it; only CreateAndAddAzureServer
            // registers.
            return new AzureServer(_logger, serviceUrl, accountName, accountKey, configuration);
        }

        /// <summary>
        /// Get a get cloud server instance by name.
        /// </summary>
        /// <param name="name">The name of the instance to return.</param>
        public ICloudServer this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    // An empty name also raises ArgumentNullException, not only null.
                    throw new ArgumentNullException(nameof(name));
                }

                if (!this._cloudServers.ContainsKey(name))
                {
                    throw new ArgumentOutOfRangeException(nameof(name), $"The server with the given name ({name}) doesn't exists.");
                }

                return this._cloudServers[name];
            }
        }

        /// <summary>
        /// Exists an instance of a cloud server by name.
        /// </summary>
        /// <param name="name">The name of the instance to look for.</param>
        public bool ContainsKey(string name)
        {
            // Throws on a null name, unlike the indexer, which reports it as ArgumentNullException
            // explicitly.
            return this._cloudServers.ContainsKey(name);
        }
    }
}
