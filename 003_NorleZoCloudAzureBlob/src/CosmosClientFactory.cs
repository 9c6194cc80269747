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
    public class CosmosClientFactory
    {
        /// <summary>
        /// Not synchronised; concurrent registration and lookup need external locking.
        /// </summary>
        private Dictionary<string, ICosmosDbClient> _cosmosClients = new Dictionary<string, ICosmosDbClient>();
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new CosmosClientFactory class.
        /// </summary>
        /// <param name="logger">instance of an Microsoft ILogger</param>
        public CosmosClientFactory(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Creates and store an azure cosmos server instance.
        /// </summary>
        /// <param name="name">name to store the instance with.</param>
        /// <param name="accountEndPoint">account end point url</param>
        /// <param name="accountKey">account key to use</param>
        /// <param name="databaseName">database name to connect to</param>
        public ICosmosDbClient CreateAndAddAzureCosmosClient(string name, string accountEndPoint, string accountKey, string databaseName)
        {
            var cosmosClient = CreateAzureCosmosClient(accountEndPoint: accountEndPoint, accountKey: accountKey, databaseName: databaseName);

            // Throws on duplicate or null names, so a name cannot be re-registered with a new
            // client.
            _cosmosClients.Add(name, cosmosClient);
            return cosmosClient;
        }

        /// <summary>
        /// Creates an azure cosmos server instance.
        /// </summary>
        /// <param name="accountEndPoint">account end point url</param>
        /// <param name="accountKey">account key to use</param>
        /// <param name="databaseName">database name to connect to</param>
        public ICosmosDbClient CreateAzureCosmosClient(string accountEndPoint, string accountKey, string databaseName)
        {
            // Creates an unstored client each call; only the create-and-add method keeps it.
            return new AzureCosmosClient(accountEndPoint, accountKey, databaseName);
        }

        /// <summary>
        /// Get a get cloud server instance by name.
        /// </summary>
        /// <param name="name">The name of the instance to return.</param>
        public ICosmosDbClient this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                // Unknown names raise ArgumentOutOfRangeException instead of returning null.
                if (!this._cosmosClients.ContainsKey(name))
                {
                    throw new ArgumentOutOfRangeException(nameof(name), $"The server with the given name ({name}) doesn't exists.");
                }

                return this._cosmosClients[name];
            }
        }

        /// <summary>
        /// Exists an instance of a cloud server by name.
        /// </summary>
        /// <param name="name">The name of the instance to look for.</param>
        public bool ContainsKey(string name)
        {
            // Throws for a null name, as Dictionary.ContainsKey does.
            return this._cosmosClients.ContainsKey(name);
        }
    }
}
