/*
 * Keeps a client's fiscal files as blobs in cloud storage and tracks each one with a metadata
 * record through IStoreDataProvider. WriteFile inserts the record first and then uploads the
 * content. The other operations start from those records. Every provider query and blob call
 * carries the client id, with the id as text passed as the blob calls' second argument. A record
 * with a SentDate also owns a second result blob. Its name comes from
 * CloudCommunicationStorage.GetBlobResultFileName, based on HasError and SentAsync. Deleting and
 * zipping both handle that result blob along with the original.
 */
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific;
using NorleZo.Fiscalisation.Implementation.Shared.Implementation;
using NorleZo.Fiscalisation.Implementation.Shared.Model.Fiscalisation;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Implementation.Canada.Model.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared.Logging;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    internal class CloudCommunicationStorageCanada : ICountryStorage
    {
        private readonly ILogger _logger;
        private readonly IStoreDataProvider _dataProvider;
        private readonly ICloudServer _storageServer;
        /// <summary>
        /// Folder prefix for every blob name written by WriteFile, and also passed on when result
        /// blob names are derived.
        /// </summary>
        public string BlobFolder = string.Empty;
        private readonly Guid _uniqueClientId;
        public CommunicationStorage CommunicationStorage { get; }

        public CloudCommunicationStorageCanada(string blobFolder, ILogger logger, Guid uniqueClientId, IStoreDataProvider storeDataProvider, ICloudServer storeCloudServer)
        {
            _dataProvider = storeDataProvider ?? throw new ArgumentNullException(nameof(storeDataProvider));
            _storageServer = storeCloudServer ?? throw new ArgumentNullException(nameof(storeCloudServer));
            // An empty id is refused because the id scopes every metadata query and blob call this
            // class makes.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            _uniqueClientId = uniqueClientId;
            // The generic storage gets the same folder, client id, provider and server, so both
            // work over the same blobs and records.
            CommunicationStorage = new CloudCommunicationStorage(blobFolder,logger, _uniqueClientId, storeDataProvider, storeCloudServer);
            BlobFolder = blobFolder;
        }

        public List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            // Each provider record is cast to FiscalFileMetadataModel, so the provider must return
            // that concrete type here.
            return _dataProvider.GetErrorDocuments(_uniqueClientId, onlyAsync).Select(b => ((FiscalFileMetadataModel)b).DocumentGuid).ToList();
        }

        void ICountryStorage.DeleteErrorDocuments(Guid documentGuid)
        {
            var records = _dataProvider.GetMetaDataByDocumentGuid(_uniqueClientId, documentGuid).Select(x=>(FiscalFileMetadataModel)x).ToList();
            foreach (var record in records)
            {
                _storageServer.DeleteBlob(record.BlobFileName, _uniqueClientId.ToString());
                // Only a record with a SentDate has a result blob. HasError picks the failure or
                // success name and SentAsync is passed along.
                if (record.SentDate.HasValue)
                {
                    var blobResultFileName = CloudCommunicationStorage.GetBlobResultFileName(record.BlobFileName, BlobFolder, record.HasError.Value ? CommunicationStorage.FileMoveReason.OnAnswerFailure : CommunicationStorage.FileMoveReason.OnAnswerSuccess, record.SentAsync.Value);
                    _storageServer.DeleteBlob(blobResultFileName, _uniqueClientId.ToString());
                }
                // The metadata row is removed only after its blobs, so a failed blob delete leaves
                // the record in place and it can still be found.
                _dataProvider.DeleteMetaData(record);
            }
        }

        public List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate)
        {
            // A null bound is handed to the provider unchanged. The result is blob names, not
            // local paths.
            return _dataProvider.GetMetaDataBetween(_uniqueClientId, fromDate, tillDate).Select(b=>((FiscalFileMetadataModel)b).BlobFileName).ToList();
        }


        public int GetStoredFiles(Stream stream, string documentNumber)
        {
            if (string.IsNullOrEmpty(documentNumber)) { throw new ArgumentNullException(nameof(documentNumber)); }
            if (stream == null) { throw new ArgumentNullException(nameof(stream)); }

            // IsStreamOwner = false keeps the caller's stream open after the zip is closed.
            using var zipOutputStream = new ZipOutputStream(stream) { IsStreamOwner = false};

            var documentsWithNumber = _dataProvider.GetMetaDataByDocumentNumber(_uniqueClientId, documentNumber).Select(x => (FiscalFileMetadataModel)x).ToList();

            var fileCount = 0;

            foreach (var document in documentsWithNumber)
            {
                _AddFileToZip(document.BlobFileName, zipOutputStream);
                fileCount++;
                // A sent record adds its result blob as a second entry. A sent document therefore
                // counts 2 and an unsent one counts 1.
                if (document.SentDate.HasValue)
                {
                    var blobResultFileName = CloudCommunicationStorage.GetBlobResultFileName(document.BlobFileName, BlobFolder, document.HasError.Value ? CommunicationStorage.FileMoveReason.OnAnswerFailure : CommunicationStorage.FileMoveReason.OnAnswerSuccess, document.SentAsync.Value);
                    _AddFileToZip(blobResultFileName, zipOutputStream);
                    fileCount++;
                }
            }
            zipOutputStream.Flush();
            // Closing writes the zip's central directory. Without it the archive in the caller's
            // stream would be incomplete.
            zipOutputStream.Close();
            return fileCount;
        }

        public Stream OpenRead(string file)
        {
            return _storageServer.CreateDownloadStream(file, _uniqueClientId.ToString());
        }

        public byte[] ReadAllBytes(string file)
        {
            using var inputStream = _storageServer.CreateDownloadStream(file, _uniqueClientId.ToString());
            using var readStream = new MemoryStream();
            // The whole blob is buffered in memory before the array is returned.
            inputStream.CopyTo(readStream);
            inputStream.Flush();
            return readStream.ToArray();
        }

        public string ReadAllText(string file, out long contentLength)
        {
            using var sr = new StreamReader(_storageServer.CreateDownloadStream(file, _uniqueClientId.ToString()));
            var content = sr.ReadToEnd();
            // contentLength here is the number of characters read, not a byte count.
            contentLength = content.Length;
            return content;
        }
        public string WriteFile(string shortFileName, string content, Document document)
        {
            // For example, BlobFolder "ca" and shortFileName "r.json" give the blob name
            // "ca/r.json", which is also returned.
            var blobFileName = $"{BlobFolder}/{shortFileName}";
            // The record is inserted before the upload with SentDate, HasError and SentAsync left
            // null. Until SentDate is set, it counts as unsent.
            _dataProvider.InsertMetaData(new FiscalFileMetadataModel
            {
                TerminalId = _uniqueClientId,
                BookDate = document.BookDate,
                DocumentGuid = document.DocumentGuid,
                DocumentNumber = document.DocumentNumber,
                DocumentType = document.DocumentType.ToString(),
                BlobFileName = blobFileName,
            });
            using (var stream = _storageServer.CreateUploadStream(blobFileName, _uniqueClientId.ToString()))
            using (var sw = new StreamWriter(stream))
            {
                sw.Write(content);
                sw.Flush();
                return blobFileName;
            }
        }

        private void _AddFileToZip(string fileName, ZipOutputStream zipOutputStream)
        {
            // The zip entry takes only the last path segment of the blob name and the current
            // local time. Two blobs with the same final name would give duplicate entry names.
            var entry = new ZipEntry(Path.GetFileName(fileName)) { DateTime = DateTime.Now };
            zipOutputStream.PutNextEntry(entry);
            using var fileToAdd = OpenRead(fileName);
            // The blob is streamed through OpenRead into the open entry with a 4096-byte buffer.
            StreamUtils.Copy(fileToAdd, zipOutputStream, new byte[4096]);
            zipOutputStream.CloseEntry();
        }
    }
}
