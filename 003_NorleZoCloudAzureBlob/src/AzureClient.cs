/*
 * Static entry points that check their arguments and then hand each request, with its optional
 * metadata, container-name value, overwrite flag and client options unchanged, to the matching Sas
 * method inherited from SasFunctions. The upload and append paths require a non-empty SAS URL and
 * the path of an existing local file. The stream factory checks only the URL. Both download
 * overloads pass everything through without checks.
 */
using NorleZo.Cloud.AzureBlob.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace NorleZo.Cloud.AzureBlob
{
    public class AzureClient : SasFunctions
    {
        public static async Task UploadAsync(string sasUrl, string path, IDictionary<string, string> metadata = null, string validateContainerName = null, bool overWrite = false, Azure.Storage.Blobs.BlobClientOptions blobClientOptions = null)
        {
            // An empty string counts as missing here, so both null and "" raise
            // ArgumentNullException rather than reaching the SAS call.
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));

            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            // File.Exists is false for a directory or an unreadable path, so only an existing file
            // gets through to the upload.
            if (!File.Exists(path))
                throw new ArgumentException("path does not exists!");

            await SasUploadAsync(sasUrl, path, metadata, validateContainerName, overWrite, blobClientOptions);
        }

        public static Stream CreateUploadStream(string sasUrl, string validateContainerName = null, Azure.Storage.Blobs.BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));

            // Only the URL is checked; a null validateContainerName or null options go through as
            // given.
            return SasCreateUploadStream(sasUrl, validateContainerName, blobClientOptions);
        }

        public static async Task AppendAsync(string sasUrl, string path, string validateContainerName = null, Azure.Storage.Blobs.BlobClientOptions blobClientOptions = null)
        {
            if (string.IsNullOrEmpty(sasUrl))
                throw new ArgumentNullException(nameof(sasUrl));

            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            if (!File.Exists(path))
                throw new ArgumentException("path does not exists!");

            await SasAppendAsync(sasUrl, path, validateContainerName, blobClientOptions);
        }

        public static async Task<string> DownloadAsync(string sasUrl, string path, Azure.Storage.Blobs.BlobClientOptions blobClientOptions = null)
        {
            // Neither overload validates anything, so null or empty arguments are handled by
            // SasDownloadAsync alone.
            return await SasDownloadAsync(sasUrl, path, blobClientOptions);
        }

        public static async Task<string> DownloadAsync(string sasUrl, Stream destination, Azure.Storage.Blobs.BlobClientOptions blobClientOptions = null)
        {
            return await SasDownloadAsync(sasUrl, destination, blobClientOptions);
        }
    }
}
