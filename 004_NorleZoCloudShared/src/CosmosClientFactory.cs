/*
 * Creates Azure Cosmos DB clients and can keep them in a name-keyed registry for later lookup
 * through the indexer. CreateAzureCosmosClient returns an unstored client.
 * CreateAndAddAzureCosmosClient builds one the same way and then registers it. The factory's
 * logger is held but not handed to the clients.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Cosmos Client Factory.
    /// </summary>
    public class CosmosClientFactory
    {
        private readonly ILogger _logger;
        private Dictionary<string, ICosmosDbClient> _cosmosClients = new Dictionary<string, ICosmosDbClient>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CosmosClientFactory(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public ICosmosDbClient CreateAndAddAzureCosmosClient(string name, string accountEndPoint, string accountKey, string databaseName)
        {
            var client = CreateAzureCosmosClient(accountEndPoint, accountKey, databaseName);
            // Dictionary.Add throws ArgumentException when the name is already used, and
            // ArgumentNullException when it is null.
            _cosmosClients.Add(name, client);
            return client;
        }

        public ICosmosDbClient CreateAzureCosmosClient(string accountEndPoint, string accountKey, string databaseName)
        {
            return new AzureCosmosClient(accountEndPoint, accountKey, databaseName);
        }

        /// <summary>
        /// Rejects null or empty names with ArgumentNullException and unknown names with
        /// ArgumentOutOfRangeException rather than returning null.
        /// </summary>
        public ICosmosDbClient this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentNullException(nameof(name));
                }

                if (!_cosmosClients.ContainsKey(name))
                {
                    throw new ArgumentOutOfRangeException(nameof(name), $"The server with the given name ({name}) doesn't exists.");
                }

                return _cosmosClients[name];
            }
        }

        public bool ContainsKey(string name)
        {
            return _cosmosClients.ContainsKey(name);
        }
    }
}
