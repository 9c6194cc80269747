using Newtonsoft.Json;
using NorleZo.Cloud.AzureBlob;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Text and JSON content of blobs, and of entries inside zipped blobs, on an <see cref="ICloudServer"/>.
    /// Text is UTF-8; JSON is Newtonsoft.Json with default settings.
    /// </summary>
    public static class CloudServerExtensions
    {
        public static void UploadStringContent(this ICloudServer cloudServer, string content, string blobName, string containerName)
        {
            using (var stream = cloudServer.CreateUploadStream(blobName, containerName))
            {
                var bytes = Encoding.UTF8.GetBytes(content ?? string.Empty);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public static void UploadJsonObject<T>(this ICloudServer cloudServer, T value, string blobName, string containerName)
        {
            cloudServer.UploadStringContent(JsonConvert.SerializeObject(value), blobName, containerName);
        }

        /// <summary>
        /// The blob's text, or null when the blob does not exist.
        /// </summary>
        public static string GetStringContent(this ICloudServer cloudServer, string blobName, string containerName)
        {
            if (!cloudServer.ExistsBlob(containerName, blobName))
            {
                return null;
            }

            using (var reader = new StreamReader(cloudServer.CreateDownloadStream(blobName, containerName), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The blob's JSON as T, or default when the blob does not exist.
        /// </summary>
        public static T GetJsonObject<T>(this ICloudServer cloudServer, string blobName, string containerName)
        {
            var content = cloudServer.GetStringContent(blobName, containerName);
            return content == null ? default : JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// The text of one entry of a zipped blob, or null when the blob or the entry does not exist.
        /// </summary>
        public static string GetStringContentFromZip(this ICloudServer cloudServer, string entryName, string zipBlobName, string containerName)
        {
            if (!cloudServer.ExistsBlob(containerName, zipBlobName))
            {
                return null;
            }

            using (var zipStream = new MemoryStream())
            {
                using (var download = cloudServer.CreateDownloadStream(zipBlobName, containerName))
                {
                    download.CopyTo(zipStream);
                }

                zipStream.Position = 0;
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
                {
                    var entry = archive.GetEntry(entryName);
                    if (entry == null)
                    {
                        return null;
                    }

                    using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// The JSON of one entry of a zipped blob as T, or default when the blob or the entry does not exist.
        /// </summary>
        public static T GetJsonObjectFromZip<T>(this ICloudServer cloudServer, string entryName, string zipBlobName, string containerName)
        {
            var content = cloudServer.GetStringContentFromZip(entryName, zipBlobName, containerName);
            return content == null ? default : JsonConvert.DeserializeObject<T>(content);
        }
    }
}
