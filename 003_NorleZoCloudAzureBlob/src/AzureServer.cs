using System;
using System.Collections.Generic;
using System.Linq;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using Azure.Storage.Blobs.Specialized;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.AzureBlob.Server;
using NorleZo.Cloud.AzureBlob.Server.Models;
using Azure.Storage;
using Azure;

namespace NorleZo.Cloud.AzureBlob
{
    /// <summary>
    /// Provides azure cloud functionality with a high level interface for easy use.
    /// </summary>
    public class AzureServer : ICloudServer
    {
        // Along with the metadata you can upload a content type so when CDN
        // try to access this blob directly in the browser the correct Content-Type
        // get's transported.

        private readonly Server.BlobConfiguration _configuration;
        /// <summary>
        /// Stays null when built from raw credentials; _GetServiceClient then builds a fresh client
        /// on every call instead of caching one.
        /// </summary>
        private readonly BlobServiceClient _blobServiceClient = null;
        private readonly ILogger _logger;
        private readonly StorageSharedKeyCredential _storageKey;
        /// <summary>
        /// Only set by the credential constructor; the storage-client constructor leaves it null,
        /// which is fine because a supplied service client is always returned first.
        /// </summary>
        private readonly Uri _serviceUri;

        /// <summary>
        /// Internal so callers go through CloudServerFactory; empty URL, account name or key is
        /// rejected before any client is built.
        /// </summary>
        internal AzureServer(ILogger logger, string serviceUrl, string accountName, string accountKey, Server.BlobConfiguration configuration = null)
        {
            if (string.IsNullOrEmpty(serviceUrl))
                throw new ArgumentException(nameof(serviceUrl));

            if (string.IsNullOrEmpty(accountName))
                throw new ArgumentException(nameof(accountName));

            if (string.IsNullOrEmpty(accountKey))
                throw new ArgumentException(nameof(accountKey));

            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Throws UriFormatException here for a malformed URL, so bad configuration fails at
            // construction rather than on first use.
            _serviceUri = new Uri(serviceUrl);
            _storageKey = new StorageSharedKeyCredential(accountName, accountKey);

            if (configuration != null)
            {
                _configuration = configuration;
            }
            else
            {
                // A fresh configuration means no default container and no CDN, so every call must
                // then pass a container name explicitly.
                _configuration = new Server.BlobConfiguration();
            }
        }

        /// <summary>
        /// Creates a AzureServer computer instance from a azure storage client.
        /// Using the factory to create such servers and store it as a instance to create a more convenient injection.
        /// </summary>
        /// <param name="logger">instance of an log service (Microsoft.Extensions.Logging)</param>
        /// <param name="azureStorageClient">instance of an azure storage client</param>
        /// <param name="configuration">instance of a configuration class for some extra configuration</param>
        public AzureServer(ILogger logger, AzureStorageClient azureStorageClient, Server.BlobConfiguration configuration = null)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // The shared key is still needed alongside the client because SAS links are signed
            // locally with it.
            _blobServiceClient = azureStorageClient?.BlobServiceClient ?? throw new ArgumentNullException(nameof(azureStorageClient));
            _storageKey = azureStorageClient.SharedKey;

            if (configuration != null)
            {
                _configuration = configuration;
            }
            else
            {
                _configuration = new Server.BlobConfiguration();
            }
        }

        /// <summary>
        /// Read-only link; the expiry falls back to the configured default when no seconds are
        /// given.
        /// </summary>
        public string GetSasDownloadLink(string blobName, string containerName = null, int? expiresInSeconds = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            return this._GetBlobSasUrl(containerClient, blobName, BlobContainerSasPermissions.Read, expiresInSeconds);
        }

        /// <summary>
        /// Adds delete rights so the holder can remove the blob, for example through
        /// DeleteBlob(Uri).
        /// </summary>
        public string GetDeleteableSasDownloadLink(string blobName, string containerName = null, int? expiresInSeconds = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            return this._GetBlobSasUrl(containerClient, blobName, BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Delete, expiresInSeconds);
        }

        /// <summary>
        /// Costs one existence request per call; read access is only granted when the blob does not
        /// yet exist.
        /// </summary>
        public string GetSasUploadLink(string blobName, string containerName = null, int? expiresInSeconds = null)
        {
            var containerClient = this._GetContainerClient(containerName);
            var grantedPermission = BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write;
            var blobClient = containerClient.GetBlobClient(blobName);
            // When the blob already exists, the link can overwrite it but not read it back.
            if (!blobClient.Exists())
                grantedPermission = BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write;

            return _GetBlobSasUrl(containerClient, blobName, grantedPermission, expiresInSeconds);
        }

        /// <summary>
        /// Internal method to generate a SAS access url.
        /// </summary>
        /// <param name="container">A instance of the container you wan't to grant a permission</param>
        /// <param name="blobName">The blob name in the container you wan't to grant access to</param>
        /// <param name="sasPermissions">The permissions to grant</param>
        /// <param name="expiresInSeconds">Until when this call should have a valid permission</param>
        private string _GetBlobSasUrl(BlobContainerClient container, string blobName, BlobContainerSasPermissions sasPermissions, int? expiresInSeconds = null)
        {


            // Resource "b" scopes the signature to this single blob, not the whole container.
            BlobSasBuilder sasBuilder = new BlobSasBuilder
            {
                BlobContainerName = container.Name,
                BlobName = blobName,
                Resource = "b"
            };

            // Fix for clock issues
            sasBuilder.StartsOn = DateTimeOffset.UtcNow.AddSeconds(_configuration.SasTimeStartsOnOffsetSeconds);
            // With the defaults, a link made at 12:00:00 is valid from 11:55:00 to 12:10:00; a
            // custom expiry overrides only the end, never the backdated start.
            sasBuilder.ExpiresOn = DateTimeOffset.UtcNow.AddSeconds(expiresInSeconds ?? _configuration.SasTimeExpiresOnOffsetSeconds);

            // Give the requested permissions
            sasBuilder.SetPermissions(sasPermissions);

            // Signing needs the account key; it throws if no shared key is present.
            var sasToken = sasBuilder.ToSasQueryParameters(_storageKey).ToString();

            _logger?.LogDebug("SAS for blob " + blobName + " created.");

            // The blob URI is built locally from the container URI; no request is made.
            var uri = container.GetBlockBlobClient(blobName).Uri;

            if (!string.IsNullOrEmpty(_configuration.CdnUrl))
            {
                var uriBuilder = new UriBuilder(uri);
                // Only the host is swapped; scheme, port and path stay from the storage URI, so
                // the CDN must serve the same container/blob path.
                uriBuilder.Host = new Uri(_configuration.CdnUrl).Host;

                uri = uriBuilder.Uri;
            }

            // The signature covers container and blob name, not the host, so it stays valid behind
            // the CDN host.
            return uri + "?" + sasToken;
        }

        /// <summary>
        /// Getting all blobs of the given container name. (prefix is supported)
        /// </summary>
        /// <param name="containerName">the container to search in</param>
        /// <param name="prefix">prefix for searching blobs</param>
        /// <returns>returns a list of the blobs names</returns>
        public IEnumerable<string> GetBlobs(string containerName = null, string prefix = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            // Lazily paged; each enumeration of the returned sequence re-queries the service.
            var blobs = containerClient.GetBlobs(prefix: prefix);

            return blobs.Select(b => b.Name);
        }

        public IEnumerable<BlobDetail> GetBlobsDetailed(string containerName = null, string prefix = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            var blobs = containerClient.GetBlobs(traits: BlobTraits.Metadata, prefix: prefix);

            return blobs.Select(b => new BlobDetail()
            {
                Name = b.Name,
                LastModified = b.Properties.LastModified ?? b.Properties.CreatedOn,
                Created = b.Properties.CreatedOn,
                Size = b.Properties.ContentLength ?? 0
            });
        }

        /// <summary>
        /// Access's the blobs meta data.
        /// </summary>
        /// <param name="blobName">name of the blob</param>
        /// <param name="containerName">name of the container</param>
        /// <returns>retuns a dictionary with all meta data's of the blob</returns>
        public IDictionary<string, string> GetMetadata(string blobName, string containerName = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            try
            {
                // Prefix match narrowed to the exact name, so a blob whose name is a prefix of
                // another (e.g. "a.txt" and "a.txt.bak") still yields one result.
                var blobs = containerClient.GetBlobs(BlobTraits.Metadata, prefix: blobName).Where(b => b.Name == blobName);
                // Count() and First() each enumerate the pageable result, so the listing is
                // requested twice.
                if (blobs != null && blobs.Count() == 1)
                {
                    return blobs.First().Metadata;
                }
                else
                {
                    throw new FileNotFoundException("Blob " + blobName + " in container " + containerName + " not found!");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a container if it's not exist's.
        /// </summary>
        /// <param name="containerName">name of the container</param>
        /// <param name="onlyIfNotExists">only create if not already exist's</param>
        public void CreateContainer(string containerName, bool onlyIfNotExists)
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentOutOfRangeException(nameof(containerName));

            var serviceClient = this._GetServiceClient();

            // Check and create are separate requests; a container created in between still makes
            // the create throw.
            if (onlyIfNotExists && this._ExistsContainer(serviceClient, containerName))
            {
                // skip creation, container exists
                return;
            }

            serviceClient.CreateBlobContainer(containerName);
        }

        /// <summary>
        /// Exists a container with the given name.
        /// </summary>
        /// <param name="containerName">name of the container</param>
        /// <returns>returns true if exists, otherwise false.</returns>
        public bool ExistsContainer(string containerName)
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentOutOfRangeException(nameof(containerName));

            var serviceClient = this._GetServiceClient();
            return this._ExistsContainer(serviceClient, containerName);
        }

        /// <summary>
        /// Checks if an blob exits in a given container.
        /// </summary>
        /// <param name="containerName">The container name to check in</param>
        /// <param name="blobName">The blob name to check for.</param>
        public bool ExistsBlob(string containerName, string blobName)
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentOutOfRangeException(nameof(containerName));

            if (string.IsNullOrEmpty(blobName))
                throw new ArgumentOutOfRangeException(nameof(blobName));

            // Checking the container first avoids the container-missing exception thrown by
            // _GetContainerClient.
            if (!this.ExistsContainer(containerName))
                return false;

            var containerClient = this._GetContainerClient(containerName);
            var blobClient = containerClient.GetBlobClient(blobName);

            return blobClient.Exists();
        }

        /// <summary>
        /// Internal function to check if a container exists.
        /// </summary>
        /// <param name="serviceClient">the service client</param>
        /// <param name="containerName">the container name to search for</param>
        private bool _ExistsContainer(BlobServiceClient serviceClient, string containerName)
        {
            var containerClient = serviceClient.GetBlobContainerClient(containerName);

            return containerClient.Exists();
        }

        /// <summary>
        /// Deletes a container with the given name.
        /// </summary>
        /// <param name="containerName">The name of the container to delete.</param>
        public void DeleteContainer(string containerName)
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentOutOfRangeException(nameof(containerName));

            var serviceClient = this._GetServiceClient();

            // will also delete all blobs inside the container
            serviceClient.DeleteBlobContainer(containerName);
        }

        /// <summary>
        /// Get all containers from the current cloud storage client.
        /// </summary>
        /// <returns>Returns a list of all container names.</returns>
        public List<string> GetAllContainers()
        {
            var serviceClient = this._GetServiceClient();

            List<string> containers;

            try
            {
                containers = serviceClient
                    .GetBlobContainers(BlobContainerTraits.Metadata)
                    .Select(c => c.Name)
                    .ToList();
            }
            catch (RequestFailedException ex)
            {
                // Logged with the message only, then rethrown unchanged so callers see the
                // original service error.
                _logger.LogError(ex.Message);
                throw;
            }

            return containers;
        }

        /// <summary>
        /// Uploads a file from the local file system to the
        /// cloud storage.
        /// </summary>
        /// <param name="filePath">path to the local file on the file system</param>
        /// <param name="blobName">name of the blob to create</param>
        /// <param name="containerName">name of the container the blob should be stored in</param>
        public void Upload(string filePath, string blobName, string containerName = null, IDictionary<string, string> metadata = null)
        {
            // Checked before any network call so a missing file never triggers a container lookup.
            if (!File.Exists(filePath))
                throw new ArgumentOutOfRangeException(nameof(filePath), "File doesn't exists!");

            var containerClient = this._GetContainerClient(containerName);

            using (FileStream fileStream = File.OpenRead(filePath))
            {
                var resolvedBlobName = blobName;
                if (string.IsNullOrEmpty(resolvedBlobName))
                {
                    // An empty blob name falls back to the local file name without its directory.
                    resolvedBlobName = Path.GetFileName(filePath);
                }

                var blobClient = containerClient.GetBlobClient(resolvedBlobName);
                // Uses the default upload, which fails if the blob already exists rather than
                // overwriting it.
                blobClient.Upload(fileStream);
                if (metadata != null && metadata.Count > 0)
                {
                    // Metadata is a separate request after the upload; if it fails the blob exists
                    // without metadata.
                    blobClient.SetMetadata(metadata);
                }
            }
        }

        /// <summary>
        /// Asynchronously uploads a file from the given file path.
        /// </summary>
        /// <param name="path">Absolute path of the file</param>
        /// <param name="blobName">The name of the target blob</param>
        /// <param name="containerName">The name of the target container</param>
        /// <param name="metadata">Options metadata to submit</param>
        /// <returns>An asynchronous representation of the operation</returns>
        public async Task UploadAsync(string filePath, string blobName = null, string containerName = null, IDictionary<string, string> metadata = null, string contentType = null)
        {
            if (!File.Exists(filePath))
                throw new ArgumentOutOfRangeException(nameof(filePath), "File doesn't exists!");

            var containerClient = this._GetContainerClient(containerName);

            using (FileStream fileStream = File.OpenRead(filePath))
            {
                var resolvedBlobName = blobName;
                if (string.IsNullOrEmpty(resolvedBlobName))
                {
                    resolvedBlobName = Path.GetFileName(filePath);
                }

                var blobClient = containerClient.GetBlobClient(resolvedBlobName);
                // Headers and metadata follow as separate requests, so a failure leaves the
                // uploaded content without them.
                await blobClient.UploadAsync(fileStream);

                if (!string.IsNullOrEmpty(contentType))
                    await blobClient.SetHttpHeadersAsync(new BlobHttpHeaders() { ContentType = contentType });

                if (metadata != null && metadata.Count > 0)
                {
                    await blobClient.SetMetadataAsync(metadata);
                }
            }
        }

        /// <summary>
        /// Asynchronously uploads a file from the given stream.
        /// </summary>
        /// <param name="stream">Stream including file data</param>
        /// <param name="blobName">The name of the target blob</param>
        /// <param name="containerName">The name of the target container</param>
        /// <param name="metadata">Options metadata to submit</param>
        /// <returns>An asynchronous representation of the operation</returns>
        public async Task UploadAsync(Stream stream, string blobName = null, string containerName = null, IDictionary<string, string> metadata = null, string contentType = null, bool overWrite = false)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            if (!stream.CanRead)
                throw new ArgumentOutOfRangeException(nameof(stream), "Stream is not readable.");

            // Requires a seekable stream, because Length and Seek throw on non-seekable ones;
            // empty streams are rejected.
            if (!(stream.Length > 0))
                throw new ArgumentOutOfRangeException(nameof(stream), "Stream is empty.");

            // Trying to reset stream always to upload the whole content.
            stream.Seek(0, SeekOrigin.Begin);

            var containerClient = this._GetContainerClient(containerName);

            // Like the file overloads, an empty blob name falls back to the file name of a file
            // stream.
            BlobClient blobClient = containerClient.GetBlobClient(string.IsNullOrEmpty(blobName) ? Path.GetFileName((stream as FileStream)?.Name) : blobName);

            await blobClient.UploadAsync(stream, overWrite);

            if (!string.IsNullOrEmpty(contentType))
                await blobClient.SetHttpHeadersAsync(new BlobHttpHeaders() { ContentType = contentType });

            if (metadata != null && metadata.Count > 0)
            {
                await blobClient.SetMetadataAsync(metadata);
            }
        }

        /// <summary>
        /// "Append" a file from the local file system to the storage.
        /// </summary>
        /// <param name="filePath">path to the local file on the file system</param>
        /// <param name="blobName">name of the blob to create</param>
        /// <param name="containerName">name of the container the blob should be stored in</param>
        public void Append(string filePath, string blobName, string containerName = null, IDictionary<string, string> metadata = null)
        {
            if (!File.Exists(filePath))
                throw new ArgumentOutOfRangeException(nameof(filePath), "File doesn't exists!");

            var containerClient = this._GetContainerClient(containerName);

            using (FileStream fileStream = File.OpenRead(filePath))
            {
                var resolvedBlobName = blobName;
                if (string.IsNullOrEmpty(resolvedBlobName))
                {
                    resolvedBlobName = Path.GetFileName(filePath);
                }

                var appendBlobClient = containerClient.GetAppendBlobClient(resolvedBlobName);
                // Create-if-missing keeps existing content, so repeated calls extend the same
                // blob.
                appendBlobClient.CreateIfNotExists();

                // A single append block has a service size limit, so large files may be rejected
                // here.
                appendBlobClient.AppendBlock(fileStream);
                if (metadata != null && metadata.Count > 0)
                {
                    appendBlobClient.SetMetadata(metadata);
                }
            }
        }

        /// <summary>
        /// Deletes a blob, only the blob itself not the snapshots.
        /// </summary>
        /// <param name="blobName">the name of the blob to delete</param>
        /// <param name="containerName">the name of the container</param>
        public void DeleteBlob(string blobName, string containerName = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            containerClient.DeleteBlob(blobName);
        }

        /// <summary>
        /// Deletes a blob, only the blob itself not the snapshots.
        /// </summary>
        /// <param name="blobName">the name of the blob to delete</param>
        /// <param name="containerName">the name of the container</param>
        public async Task DeleteBlobAsync(string blobName, string containerName = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            await containerClient.DeleteBlobAsync(blobName);
        }

        /// <summary>
        /// Deletes a blob with using an Sas URI, this method alone helps to get delete permissions.
        /// </summary>
        /// <param name="sasUri">A sas uri returned from GetSasUploadLink with delete permissions.</param>
        public void DeleteBlob(Uri sasUri)
        {
            if (sasUri == null) throw new ArgumentNullException(nameof(sasUri));

            var blobClient = new BlobClient(sasUri);
            // Needs no account key or container check, only the delete permission carried in the
            // SAS query.
            blobClient.Delete(DeleteSnapshotsOption.IncludeSnapshots);
        }

        /// <summary>
        /// Deletes a blob with using an Sas URI, this method alone helps to get delete permissions.
        /// </summary>
        /// <param name="sasUri">A sas uri returned from GetSasUploadLink with delete permissions.</param>
        public async Task DeleteBlobAsync(Uri sasUri)
        {
            if (sasUri == null) throw new ArgumentNullException(nameof(sasUri));

            var blobClient = new BlobClient(sasUri);
            await blobClient.DeleteAsync(DeleteSnapshotsOption.IncludeSnapshots);
        }

        /// <summary>
        /// Deletes all blobs inside of a given container.
        /// </summary>
        /// <param name="containerName">the container to delete all blobs from</param>
        public void DeleteAllBlobs(string containerName = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            // Deletes one request per blob while enumerating; a failure midway leaves the
            // container partly emptied.
            var blobs = containerClient.GetBlobs();

            foreach (var blob in blobs)
            {
                containerClient.DeleteBlob(blob.Name);
            }
        }

        /// <summary>
        /// Deletes all blobs inside of a given container asynchronously.
        /// </summary>
        /// <param name="containerName">the container to delete all blobs from</param>
        /// <returns>An asynchronous representation of the operation</returns>
        public async Task DeleteAllBlobsAsync(string containerName = null)
        {
            var containerClient = this._GetContainerClient(containerName);

            var blobs = containerClient.GetBlobs();

            foreach (var blob in blobs)
            {
                await containerClient.DeleteBlobAsync(blob.Name);
            }
        }

        /// <summary>
        /// Creates an upload stream InMemory streams aren't support yet.
        /// Caution: Using CloudBlobStream
        /// </summary>
        /// <param name="blobName">name of the blob to create</param>
        /// <param name="containerName">name of the container to store the blob in</param>
        /// <param name="overwrite">if true it overwrite's the content exists</param>
        /// <returns> A stream for uploading binary data  to the cloud.</returns>
        public Stream CreateUploadStream(string blobName, string containerName = null, bool overwrite = true)
        {
            if (string.IsNullOrEmpty(blobName))
                throw new ArgumentNullException(nameof(blobName));

            var containerClient = this._GetContainerClient(containerName);

            var blockBlobClient = containerClient.GetBlockBlobClient(blobName);

            // The blob content is replaced (or created) when the returned stream is flushed and
            // disposed, so callers must dispose it.
            return blockBlobClient.OpenWrite(overwrite);
        }

        /// <summary>
        /// Creates an append stream.
        /// Caution: Using CloudBlobStream
        /// </summary>
        /// <param name="blobName">name of the blob to create</param>
        /// <param name="containerName">name of the container to store the blob in</param>
        /// <returns> A stream for appending binary data  to the cloud.</returns>
        public Stream CreateAppendStream(string blobName, string containerName = null)
        {
            if (string.IsNullOrEmpty(blobName))
                throw new ArgumentNullException(nameof(blobName));

            var containerClient =  this._GetContainerClient(containerName);

            var appendBlobClient = containerClient.GetAppendBlobClient(blobName);

            // Passing false appends to existing content instead of replacing it.
            return appendBlobClient.OpenWrite(false);
        }

        /// <summary>
        /// Creates a readable download stream.
        /// </summary>
        /// <param name="blobName">name of the blob to download</param>
        /// <param name="containerName">name of the container the blob is stored in</param>
        /// <returns>Returns a stream from the CREST request.</returns>
        public Stream CreateDownloadStream(string blobName, string containerName)
        {
            if (string.IsNullOrEmpty(blobName))
                throw new ArgumentNullException(nameof(blobName));

            var containerClient = this._GetContainerClient(containerName);

            var blockBlobClient = containerClient.GetBlockBlobClient(blobName);

            // Passing false disables the ETag lock, so a concurrent overwrite can mix old and new
            // content in one read.
            return blockBlobClient.OpenRead(false);
        }

        /// <summary>
        /// Internal method to get the container client, returns the container client or throws an exception if
        /// the container doesn't exists.
        /// </summary>
        /// <param name="containerName">name of the container</param>
        /// <returns>Returns the container client</returns>
        private BlobContainerClient _GetContainerClient(string containerName)
        {
            // Every public operation that uses this pays one extra existence request for the
            // container.
            BlobContainerClient containerClient;
            var resolvedContainerName = containerName;
            if (string.IsNullOrEmpty(containerName))
            {
                if (string.IsNullOrEmpty(_configuration.DefaultContainerName))
                    throw new ArgumentException("containerName", "containerName or DefaultContainerName have to be set!");

                resolvedContainerName = _configuration.DefaultContainerName;
            }

            try
            {
                var serviceClient = this._GetServiceClient();
                containerClient = serviceClient.GetBlobContainerClient(resolvedContainerName);

                if (!containerClient.Exists())
                {
                    _logger.LogError($"Container '{resolvedContainerName}' on '{serviceClient.Uri}' does not exist!");
                    // Thrown inside the try so it is logged a second time by the catch below
                    // before being rethrown.
                    throw new Exception("Container does not exist!");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Can't create container client!", ex);
                throw;
            }

            return containerClient;
        }

        /// <summary>
        /// Creates or returns the service client.
        /// </summary>
        /// <returns>Returns the service client created.</returns>
        private BlobServiceClient _GetServiceClient()
        {
            if (_blobServiceClient != null)
                return _blobServiceClient;

            BlobServiceClient serviceClient = null;
            try
            {
                // Pins the service version; content logging also records request and response
                // bodies when diagnostics logging is on.
                serviceClient = new BlobServiceClient(this._serviceUri, this._storageKey, new BlobClientOptions(BlobClientOptions.ServiceVersion.V2022_11_02) { Diagnostics = { IsLoggingContentEnabled = true } });
            }
            catch (Exception ex)
            {
                _logger.LogError("Can't create service client!", ex);
                throw;
            }

            return serviceClient;
        }
    }
}
