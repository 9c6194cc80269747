/*
 * Holds one Cosmos database handle, resolved once in the constructor, and reaches every container
 * through it. Containers can be created on demand with a single partition key path, or with
 * several paths joined by ';' for a hierarchical key. ElementExists runs a query one item per page
 * and stops at the first hit. StoreDocumentToCosmosDbAsync checks its ids, gets or creates a
 * container named after the organization, partitioned by terminal and then closing identifier, and
 * upserts the raw document stream into it.
 */
using Microsoft.Azure.Cosmos;
using System;
using System.IO;
using System.Threading.Tasks;

namespace NorleZo.Cloud.AzureBlob
{
    public class AzureCosmosClient : ICosmosDbClient
    {
        private readonly Database _database;

        public AzureCosmosClient(string accountEndPoint, string accountKey, string databaseName)
        {
            var cosmosClient = new CosmosClient(accountEndPoint, accountKey);
            // GetDatabase only builds a reference without a server call, so a wrong database name
            // shows up on the first container operation.
            _database = cosmosClient.GetDatabase(databaseName);
        }

        public Container GetContainer(string containerName, bool createIfNotExist = false, string partitionKeyPath = "")
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentNullException(nameof(containerName));

            // A partition key path is needed only when creating; otherwise it is ignored.
            if (createIfNotExist && string.IsNullOrEmpty(partitionKeyPath))
                throw new ArgumentNullException(nameof(partitionKeyPath));

            Container container;

            if (createIfNotExist)
            {
                // For example, "/TerminalId;/ClosingIdentifier" splits into two paths and gives a
                // two-level key, while "/id" takes the single-path overload.
                if (partitionKeyPath.Contains(";"))
                {
                    // GetAwaiter().GetResult() blocks the caller and rethrows the original
                    // exception rather than wrapping it in an AggregateException.
                    container = _database.CreateContainerIfNotExistsAsync(new ContainerProperties { Id = containerName, PartitionKeyPaths = partitionKeyPath.Split(';') }).GetAwaiter().GetResult().Container;
                }
                else
                {
                    container = _database.CreateContainerIfNotExistsAsync(containerName, partitionKeyPath).GetAwaiter().GetResult().Container;
                }  
            }
            else
            {
                // No existence check happens here; a missing container fails on its first request.
                container = _database.GetContainer(containerName);
            }

            return container;
        }

        public async Task<Container> GetContainerAsync(string containerName, bool createIfNotExist = false, string partitionKeyPath = "")
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentNullException(nameof(containerName));

            if (createIfNotExist && string.IsNullOrEmpty(partitionKeyPath))
                throw new ArgumentNullException(nameof(partitionKeyPath));

            if (createIfNotExist)
            {
                if (partitionKeyPath.Contains(";"))
                {
                    await _database.CreateContainerIfNotExistsAsync(new ContainerProperties { Id = containerName, PartitionKeyPaths = partitionKeyPath.Split(';') });
                }
                else
                {
                    await _database.CreateContainerIfNotExistsAsync(containerName, partitionKeyPath);
                }
            }

            // In every branch the container is fetched fresh by name, so the creation response is
            // not needed.
            return _database.GetContainer(containerName);
        }

        /// <summary>
        /// Reads pages capped at one item until one holds an element; the first element found is returned through
        /// result, otherwise result is null.
        /// </summary>
        public bool ElementExists<TResult>(string containerName, string query, out TResult result) where TResult : class
        {
            // The container is never created here, and the arguments are not checked.
            Container container = _database.GetContainer(containerName);
            var queryResult = container.GetItemQueryIterator<TResult>(queryDefinition: new QueryDefinition(query), requestOptions: new QueryRequestOptions() { MaxItemCount = 1 });

            // A page may come back empty while more results remain, so the loop keeps reading
            // instead of treating an empty page as no match.
            while (queryResult.HasMoreResults)
            {
                // .Result blocks, and any failure arrives wrapped in an AggregateException.
                var queryResponse = queryResult.ReadNextAsync().Result;
                foreach (var elem in queryResponse)
                {
                    result = elem;
                    return true;
                }
            }

            result = null;
            return false;
        }

        public async Task<ResponseMessage> StoreDocumentToCosmosDbAsync(string organizationId, string terminalId, string documentGuid, string closingIdentifier, Stream data)
        {
            if (string.IsNullOrEmpty(organizationId))
                throw new ArgumentNullException(nameof(organizationId));

            if (string.IsNullOrEmpty(terminalId))
                throw new ArgumentNullException(nameof(terminalId));

            if (string.IsNullOrEmpty(documentGuid))
                throw new ArgumentNullException(nameof(documentGuid));

            if (string.IsNullOrEmpty(closingIdentifier))
                throw new ArgumentNullException(nameof(closingIdentifier));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // guidTest is reused for all three ids; each must parse and also differ from the
            // all-zero Guid, which parses but is rejected. closingIdentifier is only checked for
            // being non-empty.
            if (!Guid.TryParse(organizationId, out Guid guidTest))
                throw new ArgumentException("organizationId is not a valid Guid.", nameof(organizationId));
            if (guidTest == Guid.Empty)
                throw new ArgumentException("organizationId must not be Guid.Empty.", nameof(organizationId));

            if (!Guid.TryParse(terminalId, out guidTest))
                throw new ArgumentException("terminalId is not a valid Guid.", nameof(terminalId));
            if (guidTest == Guid.Empty)
                throw new ArgumentException("terminalId must not be Guid.Empty.", nameof(terminalId));

            if (!Guid.TryParse(documentGuid, out guidTest))
                throw new ArgumentException("documentGuid is not a valid Guid.", nameof(documentGuid));
            if (guidTest == Guid.Empty)
                throw new ArgumentException("documentGuid must not be Guid.Empty.", nameof(documentGuid));

            // Each organization gets its own container, named by its id, created on first use with
            // the two-level key.
            Container container = await GetContainerAsync(organizationId, createIfNotExist: true, partitionKeyPath: "/TerminalId;/ClosingIdentifier") ?? throw new InvalidOperationException($"Container '{organizationId}' not returned by method.");

            // Values must follow the order of the container's paths: terminalId for /TerminalId,
            // then closingIdentifier for /ClosingIdentifier.
            var partitionKey = new PartitionKeyBuilder().Add(terminalId).Add(closingIdentifier).Build();

            // The stream APIs return the ResponseMessage without throwing on an error status, so
            // the caller has to check the status code.
            return  await container.UpsertItemStreamAsync(data, partitionKey);
        }
    }
}
