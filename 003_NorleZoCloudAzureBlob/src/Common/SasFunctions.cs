/*
 * Wraps Azure Blob SDK clients built directly from SAS URLs to download, upload and append single
 * blobs, or to open upload streams, through protected static methods meant for derived classes.
 * Each method builds its own client from the URL, so calls share no state. Uploads and stream
 * creation can first check that the URL's container matches an expected name. Uploads can attach
 * metadata in a second request after the data is written. Large non-overwriting uploads stage
 * 100,000-byte blocks and reuse uncommitted blocks left by an earlier attempt before committing.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NorleZo.Cloud.AzureBlob.Common
{
    /// <summary>
    /// Represents the sas functions
    /// </summary>
    public class SasFunctions
    {
        /// <summary>
        /// Returns the full blob name from the SAS URL, including any virtual folder part, unlike
        /// the path overload, which keeps only the file name.
        /// </summary>
        protected static async Task<string> SasDownloadAsync(string sasUrl, Stream stream, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentOutOfRangeException(nameof(sasUrl));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            BlobClient blobClient = new BlobClient(new Uri(sasUrl), blobClientOptions);
            string blobName = blobClient.Name;
            var response = await blobClient.DownloadToAsync(stream);

            int statusCode = response.Status;
            // Any non-2xx status becomes a plain Exception, so a response that did not deliver the
            // blob still fails the call.
            if (statusCode < 200 || statusCode > 299)
            {
                throw new Exception("File can't be downloaded");
            }

            return blobName;
        }

        /// <summary>
        /// Returns the local file path actually written. A null path becomes empty, so the blob's
        /// file name is used in the working directory.
        /// </summary>
        protected static async Task<string> SasDownloadAsync(string sasUrl, string path, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentOutOfRangeException(nameof(sasUrl));

            BlobClient blobClient = new BlobClient(new Uri(sasUrl), blobClientOptions);
            string filePath = path ?? "";

            string blobName = Path.GetFileName(blobClient.Name);
            // GetFileName is empty only for an empty path or one ending in a separator. For
            // example, "C:\tmp\" and blob "receipts/a.pdf" give "C:\tmp\a.pdf", while "C:\tmp" is
            // kept as a file named tmp.
            if (String.IsNullOrEmpty(Path.GetFileName(filePath))) filePath += blobName;

            var response = await blobClient.DownloadToAsync(filePath);

            int statusCode = response.Status;
            if (statusCode < 200 || statusCode > 299)
            {
                throw new Exception("File can't be downloaded");
            }

            return filePath;
        }

        /// <summary>
        /// Files over 1,000,000 bytes with overwrite false go through resumable block staging.
        /// Everything else is a single UploadAsync call that honours overwrite. Metadata is set in
        /// a separate request, so if that request fails the blob exists without metadata.
        /// </summary>
        protected static async Task SasUploadAsync(string sasUrl, string path, IDictionary<string, string> metadata = null, string validateContainerName = null, bool overwrite = false, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (!File.Exists(path))
                throw new ArgumentException("path does not exists!");

            FileInfo fileinfo = new FileInfo(path);

            if (fileinfo.Length > 1000000 && !overwrite)
            {
                // large file upload async
                BlockBlobClient blockBlobClient = new BlockBlobClient(new Uri(sasUrl), blobClientOptions);
                _ValidateContainerName(blockBlobClient, validateContainerName);

                // Chunk size in bytes per block. Changing it between an
                // interrupted upload and its resume would make the skipped offsets wrong.
                int blockSize = 100000;
                List<string> uploadedBlocks = null;

                try
                {
                    // Lists blocks staged but not committed by an earlier interrupted upload of
                    // this blob, so the loop below can skip them.
                    uploadedBlocks = (await blockBlobClient.GetBlockListAsync(BlockListTypes.Uncommitted))?.Value?.UncommittedBlocks?.Select(s => s.Name)?.ToList();
                }
                catch (Azure.RequestFailedException e)
                {
                    // A 404 or 403 leaves the list null, which is then treated as no earlier
                    // blocks. Any other failure aborts the upload.
                    if (e.Status != 404 && e.Status != 403) // if not exists or not found is OK
                        throw;
                }

                if (uploadedBlocks == null) uploadedBlocks = new List<string>();

                int blockId = 0;
                using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    int bytesRead;

                    do
                    {
                        blockId++;
                        // Ids are the Base64 of the counter padded to seven digits, so block 1 is
                        // the text 0000001. Every id therefore has the same length, as the service
                        // requires, and a block number maps to the same id on a resume.
                        string base64BlockId = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0:0000000}", blockId)));

                        if (!uploadedBlocks.Contains(base64BlockId))
                        {
                            byte[] buffer = new byte[blockSize];
                            // For a 250,000-byte file this reads 100,000, then 100,000, then
                            // 50,000 bytes. The short last read ends the loop.
                            bytesRead = await fileStream.ReadAsync(buffer, 0, blockSize);
                            await blockBlobClient.StageBlockAsync(base64BlockId, new MemoryStream(buffer, 0, bytesRead));
                            // The new id is recorded so the commit below includes it.
                            uploadedBlocks.Add(base64BlockId);
                        }
                        else
                        {
                            // already read -- just go ahead
                            if (fileStream.Position + blockSize < fileStream.Length)
                            {
                                // A skipped block moves the file position forward by one block
                                // without reading. Otherwise bytesRead is set to 0 and the loop
                                // ends.
                                fileStream.Position += blockSize;
                                bytesRead = blockSize;
                            }
                            else
                            {
                                bytesRead = 0;
                            }
                        }
                    } while (bytesRead == blockSize);
                }
                // IfNoneMatch on all ETags lets the commit succeed only while no blob exists at
                // this name, so this path never replaces an existing blob.
                await blockBlobClient.CommitBlockListAsync(uploadedBlocks, new CommitBlockListOptions { Conditions = new BlobRequestConditions { IfNoneMatch = Azure.ETag.All } });
                await _SetBlobMetaData(blockBlobClient, metadata);
            }
            else
            {
                BlobClient blobClient = new BlobClient(new Uri(sasUrl), blobClientOptions);
                _ValidateContainerName(blobClient, validateContainerName);
                await blobClient.UploadAsync(path, overwrite);
                await _SetBlobMetaData(blobClient, metadata);
            }
        }

        /// <summary>
        /// Appends the whole file to an append blob, creating the blob first if it is missing. Each
        /// request carries at most the service's maximum append block size. An empty file appends
        /// nothing.
        /// </summary>
        protected static async Task SasAppendAsync(string sasUrl, string path, string validateContainerName = null, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (!File.Exists(path))
                throw new ArgumentException("path does not exists!");

            AppendBlobClient appendBlobClient = new AppendBlobClient(new Uri(sasUrl), blobClientOptions);
            _ValidateContainerName(appendBlobClient, validateContainerName);
            appendBlobClient.CreateIfNotExists();
            int maxBlockSize = appendBlobClient.AppendBlobMaxAppendBlockBytes;

            using (FileStream file = File.OpenRead(path))
            {
                byte[] buffer = new byte[maxBlockSize];
                int bytesRead;

                while ((bytesRead = file.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Only the bytes actually read are copied, so a short final chunk does not
                    // carry leftover buffer contents from the previous read.
                    byte[] block = buffer.AsSpan(0, bytesRead).ToArray();
                    Stream stream = new MemoryStream(block);
                    stream.Position = 0;
                    await appendBlobClient.AppendBlockAsync(stream);
                }
            }
        }

        /// <summary>
        /// Opens a write stream that replaces any existing blob. The caller owns the returned
        /// stream and must dispose it to finish the upload.
        /// </summary>
        protected static Stream SasCreateUploadStream(string sasUrl, string validateContainerName = null, BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));

            BlockBlobClient blockBlobClient = new BlockBlobClient(new Uri(sasUrl), blobClientOptions);
            _ValidateContainerName(blockBlobClient, validateContainerName);
            return blockBlobClient.OpenWrite(true);
        }

        #region private functions

        /// <summary>
        /// A null or empty expected name disables the check. Otherwise the SAS URL's container must
        /// match exactly, case included, or the call throws before any data is sent.
        /// </summary>
        private static void _ValidateContainerName(BlobBaseClient blobClient, string validateContainerName)
        {
            if (!string.IsNullOrEmpty(validateContainerName) && !blobClient.BlobContainerName.Equals(validateContainerName))
            {
                throw new ArgumentOutOfRangeException(nameof(validateContainerName), "Doesn't match with the sas container name.");
            }
        }

        /// <summary>
        /// Null or empty metadata skips the request entirely, so the blob's current metadata is
        /// left untouched.
        /// </summary>
        private static async Task _SetBlobMetaData(BlobBaseClient blobClient, IDictionary<string, string> metadata)
        {
            if (metadata != null && metadata.Count > 0)
            {
                await blobClient.SetMetadataAsync(metadata);
            }
        }
        #endregion
    }
}
