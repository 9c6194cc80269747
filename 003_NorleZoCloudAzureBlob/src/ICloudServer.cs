using System;
using System.Collections.Generic;
using System.IO;
using Azure.Storage;
using Azure.Storage.Sas;
using Azure.Storage.Blobs;
using NorleZo.Cloud.AzureBlob.Server.Models;
using System.Threading.Tasks;
using Azure.Storage.Blobs.Models;

namespace NorleZo.Cloud.AzureBlob
{
    /// <summary>
    /// Contract for blob storage access. Container names are optional on most members and then fall
    /// back to the container set on the implementing server. Download links expire after the
    /// server's short TTL unless a lifetime is given, while upload links have no TTL by default.
    /// Deleting a container or all blobs removes all content. Upload streams overwrite by default,
    /// and append streams extend existing blobs.
    /// </summary>
    public interface ICloudServer
    {
        #region SAS operations

        /// <summary>
        /// GetSasDownloadLink: gets SAS download link
        /// </summary>
        /// <param name="blobName">The blob you want to have the link</param>
        /// <param name="containerName">The container where the blob is stored <optional></param>
        /// <param name="expiresInSeconds">shortTtl from CloudServer will be used if not set</param>
        /// <returns></returns>
        string GetSasDownloadLink(string blobName, string containerName = null, int? expiresInSeconds = null);

        /// <summary>
        /// GetDeletableSasDownloadLink: gets SAS download link which can be deleted
        /// </summary>
        /// <param name="blobName">The blob you want to have the link</param>
        /// <param name="containerName">The container where the blob is stored <optional></param>
        /// <param name="expiresInSeconds">shortTtl from CloudServer will be used if not set</param>
        /// <returns></returns>
        string GetDeleteableSasDownloadLink(string blobName, string containerName = null, int? expiresInSeconds = null);

        /// <summary>
        /// GetSasUploadLink: gets SAS upload link
        /// </summary>
        /// <param name="blobName">The blob you want to have the link</param>
        /// <param name="containerName">The container where the blob is stored <optional></param>
        /// <param name="expiresInSeconds">No TTL by default</param>
        /// <returns></returns>
        string GetSasUploadLink(string blobName, string containerName = null, int? expiresInSeconds = null);

        #endregion

        #region Container/Blob operations

        /// <summary>
        /// Get blobs in container
        /// </summary>
        /// <param name="containerName">The container where the blobs should be searched - optional</param>
        /// <param name="prefix">Filter the blobs by a prefix - optional</param>
        /// <returns>Blob name list</returns>
        IEnumerable<string> GetBlobs(string containerName = null, string prefix = null);

        /// <summary>
        /// Get blobs in container
        /// </summary>
        /// <param name="containerName">The container where the blobs should be searched - optional</param>
        /// <param name="prefix">Filter the blobs by a prefix - optional</param>
        /// <returns>An blob list with detailed information</returns>
        IEnumerable<BlobDetail> GetBlobsDetailed(string containerName = null, string prefix = null);

        /// <summary>
        /// Gets the metadata of an blob
        /// </summary>
        /// <param name="blobName">The blob to search</param>
        /// <param name="containerName">The container where the blob should be searched - optional</param>
        /// <returns></returns>
        IDictionary<string, string> GetMetadata(string blobName, string containerName = null);

        /// <summary>
        /// Creates a container based on the parameter - containerName. 
        /// </summary>
        /// <param name="containerName">The name of the container</param>
        void CreateContainer(string containerName, bool onlyIfNotExists);

        /// <summary>
        /// Check if container exists
        /// </summary>
        /// <param name="containerName">The name of the container</param>
        /// <returns></returns>
        bool ExistsContainer(string containerName);

        /// <summary>
        /// Method to delete a container. 
        /// All the content from the container will be deleted as well!
        /// </summary>
        void DeleteContainer(string containerName);

        /// <summary>
        /// Method to check if exists an item in a container with the specified blob id. 
        /// </summary>
        /// <param name="containerName">The name of the container where the blob is stored</param>
        /// <param name="blobName">The unique name of the blob</param>
        /// <returns>The existence of the blob</returns>
        bool ExistsBlob(string containerName, string blobName);

        /// <summary>
        /// Uploads a local file to Azure Blobstorage
        /// </summary>
        void Upload(string filePath, string blobName, string containerName = null, IDictionary<string, string> metadata = null);

        /// <summary>
        /// Uploads a local file to Azure via async function - use this function for an fast upload. 
        /// </summary>
        Task UploadAsync(string filePath, string blobName = null, string containerName = null, IDictionary<string, string> metadata = null, string contentType = null);

        /// <summary>
        /// Uploads a local file to Azure via async function - use this function for an fast upload. 
        /// </summary>
        Task UploadAsync(Stream fileStream, string blobName = null, string containerName = null, IDictionary<string, string> metadata = null, string contentType = null, bool overWrite = false);

        /// <summary>
        /// Deletes a blob from a Containter.
        /// </summary>
        /// <param name="blobName">Name of the blob to delete; has to be unique</param>
        /// <param name="containerName">Name of the container where the blob is stored; has to be unique</param>
        void DeleteBlob(string blobName, string containerName = null);

        /// <summary>
        /// Deletes a blob from a Containter.
        /// </summary>
        /// <param name="blobName">Name of the blob to delete; has to be unique</param>
        /// <param name="containerName">Name of the container where the blob is stored; has to be unique</param>
        Task DeleteBlobAsync(string blobName, string containerName = null);

        /// <summary>
        /// Deletes a blob from a Containter.
        /// </summary>
        /// <param name="sasUri">The sas uri of the blob to delete</param>
        void DeleteBlob(Uri sasUri);

        /// <summary>
        /// Deletes a blob from a Containter.
        /// </summary>
        /// <param name="sasUri">The sas uri of the blob to delete</param>
        Task DeleteBlobAsync(Uri sasUri);

        /// <summary>
        /// Deletes all blobs from a container - Caution!
        /// </summary>
        /// <param name="containerName">Name of the container, optional if set to Cloudserver</param>
        void DeleteAllBlobs(string containerName = null);

        /// <summary>
        /// Deletes all blobs from a container - Caution!
        /// </summary>
        /// <param name="containerName">Name of the container, optional if set to Cloudserver</param>
        Task DeleteAllBlobsAsync(string containerName = null);

        #endregion

        #region blob stream

        /// <summary>
        /// Create a stream to upload a blob
        /// </summary>
        /// <param name="blobName"></param>
        /// <param name="containerName"></param>
        /// <returns></returns>
        Stream CreateUploadStream(string blobName, string containerName = null, bool overwrite = true);


        /// <summary>
        /// Create an append blob client to extend exiting blobs
        /// </summary>
        /// <param name="blobName"></param>
        /// <param name="containerName"></param>
        /// <returns></returns>
        Stream CreateAppendStream(string blobName, string containerName = null);

        #endregion

        /// <summary>
        /// Create a stream to download a blob
        /// </summary>
        /// <param name="blobName"></param>
        /// <param name="containerName"></param>
        /// <returns></returns>
        Stream CreateDownloadStream(string blobName, string containerName);
    }
}
