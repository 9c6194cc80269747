using Azure.Storage.Blobs;
using NorleZo.Cloud.Shared.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Client to interact with Azure.
    /// </summary>
    public class AzureClient : SasFunctions
    {
        #region Public Static Methods

        /// <summary>
        /// Uploads a file to the blob storage via sasUrl.
        /// The file at the specified path will be overwritten.
        /// </summary>
        /// <param name="sasUrl">The sasUri for the file.</param>
        /// <param name="path">The local path of the file.</param>
        /// <param name="metadata">Optional Metadata.</param>
        /// <param name="validateContainerName">Container name if sasUrl should be validated.</param>
        /// <param name="overWrite">Overwrite the file if already exist.</param>
        /// <param name="blobClientOptions">Blob Client options for the client.</param>
        public static async Task UploadAsync(string sasUrl, string path, IDictionary<string, string> metadata = null, string validateContainerName = null, bool overWrite = false, BlobClientOptions blobClientOptions = null)
        {
            // These checks run before any storage call, so a bad argument never reaches the blob
            // service. An empty string is rejected like null, with the same exception type.
            if (string.IsNullOrEmpty(sasUrl))
            {
                throw new ArgumentNullException(nameof(sasUrl));
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            // The file must exist before the upload starts. Otherwise the failure would only
            // appear later, from inside the storage call, as a different exception type.
            if (!File.Exists(path))
            {
                throw new ArgumentException("path does not exists!");
            }
            // Whether an existing blob is replaced is decided by overWrite, which defaults to
            // false. The container check only runs when validateContainerName is given.
            await SasUploadAsync(sasUrl, path, metadata, validateContainerName, overWrite, blobClientOptions);
        }

        /// <summary>
        /// Creates a file to the blob storage via sasUrl.
        /// </summary>
        /// <param name="sasUrl">The sasUri for the file.</param>
        /// <param name="validateContainerName">Container name if sasUrl should be validated.</param>
        /// <param name="blobClientOptions">Blob Client options for the client.</param>
        /// <returns>The Stream to be used for upload</returns>
        public static Stream CreateUploadStream(string sasUrl, string validateContainerName = null, BlobClientOptions blobClientOptions = null)
        {
            // Only the link is checked here. No local file is involved, and the caller owns the
            // returned stream and must dispose it to finish the write.
            if (string.IsNullOrEmpty(sasUrl))
            {
                throw new ArgumentNullException(nameof(sasUrl));
            }

            return SasCreateUploadStream(sasUrl, validateContainerName, blobClientOptions);
        }

        /// <summary>
        /// Appends a file to the blob storage via sasUrl.
        /// The file at the specified path is appended.
        /// </summary>
        /// <param name="sasUrl">The sasUri for the file.</param>
        /// <param name="path">The local path of the file.</param>
        /// <param name="validateContainerName">Container name if sasUrl should be validated.</param>
        /// <param name="blobClientOptions">Blob Client options for the client.</param>
        public static async Task AppendAsync(string sasUrl, string path, string validateContainerName = null, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
            {
                throw new ArgumentNullException(nameof(sasUrl));
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            // The local file is added to the end of the existing blob, so calling this twice with
            // the same file adds its content twice.
            if (!File.Exists(path))
            {
                throw new ArgumentException("path does not exists!");
            }
            await SasAppendAsync(sasUrl, path, validateContainerName, blobClientOptions);
        }

        /// <summary>
        /// Downloads a blob from the blob storage via sasUrl.
        /// </summary>
        /// <param name="sasUrl">The sasUri for the file.</param>
        /// <param name="path">Path of the file to be downloaded.</param>
        /// <param name="blobClientOptions">Blob Client options for the client.</param>
        /// <returns>The previous MD5 hash of the object.</returns>
        public static async Task<string> DownloadAsync(string sasUrl, string path, BlobClientOptions blobClientOptions = null)
        {
            // No argument checks are made here, unlike the upload methods, so a null or empty link
            // or path reaches SasDownloadAsync unchanged.
            return await SasDownloadAsync(sasUrl, path, blobClientOptions);
        }

        /// <summary>
        /// Downloads a blob from the blob storage via sasUrl.
        /// </summary>
        /// <param name="sasUrl">The sasUri for the file.</param>
        /// <param name="destination">Stream of the file to be downloaded.</param>
        /// <param name="blobClientOptions">Blob Client options for the client.</param>
        /// <returns>The previous MD5 hash of the object.</returns>
        public static async Task<string> DownloadAsync(string sasUrl, Stream destination, BlobClientOptions blobClientOptions = null)
        {
            return await SasDownloadAsync(sasUrl, destination, blobClientOptions);
        }

        #endregion Public Static Methods
    }
}
