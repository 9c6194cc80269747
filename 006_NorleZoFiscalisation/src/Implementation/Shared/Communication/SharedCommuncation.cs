/*
 * Removes the queued cloud blobs that belong to the files packed in one archived document blob.
 * The blob is downloaded from cloud storage under the client id and opened as a zip. Each .raw or
 * .jour entry maps to one acqueue blob, which is deleted when it exists.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.AzureBlob;
using NorleZo.Cloud.Shared;
using System;
using System.IO;
using System.IO.Compression;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    public static class SharedCommuncation
    {
        public static void DeleteDocumentFilesFromCloudStorage(ICloudServer _cloudServer, Guid _uniqueClientId, string blobFileName, ILogger log)
        {
            using (var stream = _cloudServer.CreateDownloadStream(blobFileName, _uniqueClientId.ToString()))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    var ext = Path.GetExtension(entry.FullName);
                    // The extension test is case-sensitive, so an entry such as doc.RAW is
                    // skipped. Example: the entry sub/doc.raw maps to acqueue/sub/doc.raw.acqueue.
                    if (ext != ".raw" && ext != ".jour")
                    {
                        continue;
                    }

                    // Blob names always use a forward slash, whatever the local OS separator is.
                    string acqueueBlobName = "acqueue/" + entry.FullName + ".acqueue";
                    // A failed existence check or delete is only logged, so the remaining entries
                    // are still processed; errors while opening the download stream or the archive
                    // are not caught here.
                    try
                    {
                        if (_cloudServer.ExistsBlob(_uniqueClientId.ToString(), acqueueBlobName))
                        {
                            _cloudServer.DeleteBlob(acqueueBlobName, _uniqueClientId.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, $"Failed to delete blob {acqueueBlobName} from cloud storage for client {_uniqueClientId}");
                    }
                }
            }
        }
    }
}
