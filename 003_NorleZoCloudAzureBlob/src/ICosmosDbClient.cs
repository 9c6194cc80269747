/*
 * Declares Cosmos DB access: getting a container by name, optionally creating it with a partition
 * key path, and running a query that reports whether an element exists and outputs it.
 */
using Azure.Storage.Blobs.Specialized;
using Microsoft.Azure.Cosmos;
using System.Threading.Tasks;

namespace NorleZo.Cloud.AzureBlob
{
    public interface ICosmosDbClient
    {
        #region database operations

        Container GetContainer(string containerName, bool createIfNotExist = false, string partitionKeyPath = "");
        Task<Container> GetContainerAsync(string containerName, bool createIfNotExist = false, string partitionKeyPath = "");

        bool ElementExists<TResult>(string containerName, string query, out TResult result) where TResult : class;

        #endregion
    }
}
