using Microsoft.Azure.Cosmos;
using System;
using System.IO;
using System.Threading.Tasks;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Client for interacting with Azure Cosmos Db.
    /// </summary>
    public class AzureCosmosClient : ICosmosDbClient
    {
        #region Private Fields

        private readonly Database _database;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Creates an instance of the client.
        /// </summary>
        /// <param name="accountEndPoint">The account endpoint.</param>
        /// <param name="accountKey">The account key.</param>
        /// <param name="databaseName">Name of the database.</param>
        public AzureCosmosClient(string accountEndPoint, string accountKey, string databaseName)
        {
            // The database handle is only a reference. No request is made here, so a wrong name or
            // key only fails on the first operation that uses it.
            var cosmosClient = new CosmosClient(accountEndPoint, accountKey);
            _database = cosmosClient.GetDatabase(databaseName);
        }

        #endregion Public Constructors

        #region Public methods

        /// <summary>
        /// Gets or creates a container.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="createIfNotExist">If true container will be created.</param>
        /// <param name="partitionKeyPath">Path for partitionKeys.</param>
        /// <returns>The referenced container.</returns>
        public Container GetContainer(string containerName, bool createIfNotExist = false, string partitionKeyPath = "")
        {
            if (string.IsNullOrEmpty(containerName))
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            // A partition key path is needed only when the container may be created. A plain
            // lookup ignores it.
            if (createIfNotExist && string.IsNullOrEmpty(partitionKeyPath))
            {
                throw new ArgumentNullException(nameof(partitionKeyPath));
            }

            Container container;
            if (createIfNotExist)
            {
                // Several paths separated by ';' build a hierarchical partition key. For example,
                // "/TerminalId;/ClosingIdentifier" becomes two key paths, and item keys must then
                // supply values in that same order.
                if (partitionKeyPath.Contains(";"))
                {
                    // This blocks the calling thread until the service answers, because the method
                    // is synchronous.
                    container = _database.CreateContainerIfNotExistsAsync(
                            new ContainerProperties()
                            {
                                Id = containerName,
                                PartitionKeyPaths = partitionKeyPath.Split(';')
                            }
                        ).GetAwaiter().GetResult().Container;
                }
                else
                {
                    container = _database.CreateContainerIfNotExistsAsync(containerName, partitionKeyPath).GetAwaiter().GetResult().Container;
                }
            }
            else
            {
                // Without createIfNotExist this returns a reference only, and a missing container
                // is reported only when it is first used.
                container = _database.GetContainer(containerName);
            }

            return container;
        }

        /// <summary>
        /// Gets or creates a container.
        /// </summary>
        /// <param name="containerName">Name of the container.</param>
        /// <param name="createIfNotExist">If true container will be created.</param>
        /// <param name="partitionKeyPath">Path for partitionKeys.</param>
        /// <returns>The referenced container.</returns>
        public async Task<Container> GetContainerAsync(string containerName, bool createIfNotExist = false, string partitionKeyPath = "")
        {
            if (string.IsNullOrEmpty(containerName))
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            if (createIfNotExist && string.IsNullOrEmpty(partitionKeyPath))
            {
                throw new ArgumentNullException(nameof(partitionKeyPath));
            }

            if (createIfNotExist)
            {
                if (partitionKeyPath.Contains(";"))
                {
                    await _database.CreateContainerIfNotExistsAsync(
                            new ContainerProperties()
                            {
                                Id = containerName,
                                PartitionKeyPaths = partitionKeyPath.Split(';')
                            }
                        );
                }
                else
                {
                    await _database.CreateContainerIfNotExistsAsync(containerName, partitionKeyPath);
                }
            }
            // The container is created if missing, then fetched again by name instead of taking it
            // from the create response. Either way the result is the same reference.
            return _database.GetContainer(containerName);
        }

        /// <summary>
        /// Checks if the passed query has at least one occurrence.
        /// </summary>
        /// <typeparam name="TResult">Type of the expected result.</typeparam>
        /// <param name="containerName">Container name for the query.</param>
        /// <param name="query">Azure SQL query string.</param>
        /// <param name="result">Result as expected type.</param>
        /// <returns>True if the entity exists, otherwise false.</returns>
        public bool ElementExists<TResult>(string containerName, string query, out TResult result) where TResult : class
        {
            var container = _database.GetContainer(containerName);
            var queryDef = new QueryDefinition(query);
            // MaxItemCount = 1 limits the page to one item, because only existence and the first
            // match matter here.
            var queryResultSetIterator = container.GetItemQueryIterator<TResult>(queryDef, requestOptions: new QueryRequestOptions { MaxItemCount = 1 });
            // Pages are read until one holds a match or no pages remain, since a cross-partition
            // query may return empty pages before a match.
            while (queryResultSetIterator.HasMoreResults)
            {
                // Blocks on the async read, because an out parameter cannot be used with an async
                // method.
                var currentResultSet = queryResultSetIterator.ReadNextAsync().Result;
                foreach (var element in currentResultSet)
                {
                    result = element;
                    return true;
                }
            }

            // When nothing is found, result is set to null, since TResult is limited to reference
            // types.
            result = default(TResult);
            return false;
        }

        /// <summary>
        /// Stores the provided document in Azure Cosmos Db.
        /// </summary>
        /// <param name="organizationId">Organization guid.</param>
        /// <param name="terminalId">Terminal guid.</param>
        /// <param name="documentGuid">Document Guid of the data object.</param>
        /// <param name="closingIdentifier">The closingIdentifier.</param>
        /// <param name="data">Payload data.</param>
        /// <returns>Response message from stored data object.</returns>
        public async Task<ResponseMessage> StoreDocumentToCosmosDbAsync(string organizationId, string terminalId, string documentGuid, string closingIdentifier, Stream data)
        {
            if (string.IsNullOrEmpty(organizationId))
            {
                throw new ArgumentNullException(nameof(organizationId));
            }

            if (string.IsNullOrEmpty(terminalId))
            {
                throw new ArgumentNullException(nameof(terminalId));
            }

            if (string.IsNullOrEmpty(documentGuid))
            {
                throw new ArgumentNullException(nameof(documentGuid));
            }

            if (string.IsNullOrEmpty(closingIdentifier))
            {
                throw new ArgumentNullException(nameof(closingIdentifier));
            }

            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Each id must parse as a Guid and must not be Guid.Empty. The closing identifier is
            // only checked for being non-empty.
            Guid guid;
            if (!Guid.TryParse(organizationId, out guid))
            {
                throw new ArgumentException($"{nameof(organizationId)} is not a valid Guid.", nameof(organizationId));
            }

            if (guid == Guid.Empty)
            {
                throw new ArgumentException($"{nameof(organizationId)} must not be Guid.Empty.", nameof(organizationId));
            }

            if (!Guid.TryParse(terminalId, out guid))
            {
                throw new ArgumentException($"{nameof(terminalId)} is not a valid Guid.", nameof(terminalId));
            }

            if (guid == Guid.Empty)
            {
                throw new ArgumentException($"{nameof(terminalId)} must not be Guid.Empty.", nameof(terminalId));
            }

            if (!Guid.TryParse(documentGuid, out guid))
            {
                throw new ArgumentException($"{nameof(documentGuid)} is not a valid Guid.", nameof(documentGuid));
            }

            if (guid == Guid.Empty)
            {
                throw new ArgumentException($"{nameof(documentGuid)} must not be Guid.Empty.", nameof(documentGuid));
            }

            // Each organization gets its own container named after its id. The key paths here must
            // stay in the same order as the partition key built below, which is TerminalId first,
            // then ClosingIdentifier.
            var container = await GetContainerAsync(organizationId, true, "/TerminalId;/ClosingIdentifier") ?? throw new InvalidOperationException($"Container '{organizationId}' not returned by method.");
            var partitionKey = new PartitionKeyBuilder()
                .Add(terminalId)
                .Add(closingIdentifier)
                .Build();
            // Upsert replaces a stored item with the same id, so storing the same document again
            // overwrites it instead of failing. The returned ResponseMessage is not checked for
            // its status here.
            return await container.UpsertItemStreamAsync(data, partitionKey);
        }
        #endregion Public methods
    }
}
