/*
 * Stores Spanish fiscal documents as blobs on a cloud storage server and keeps one metadata row
 * per blob through the data provider. The client id string is passed to every server call. Writing
 * inserts the row and then uploads the text. Reading, zipping and deleting start from the rows;
 * for sent documents they also reach the result blob, whose name CloudCommunicationStorage derives
 * from the request blob name, the folder, success or error, and the async flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dapper.Extra.Annotations;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    class CloudCommunicationStorageSpain : ICountryStorage
    {
        /// <summary>
        /// Folder prefix put in front of each written blob name and passed along when result blob
        /// names are derived.
        /// </summary>
        public string BlobFolder;

        private readonly ILogger _logger;
        private readonly ISpainStoreDataProvider _dataProvider;
        private readonly ICloudServer _storageServer;
        private readonly Guid _uniqueClientId;

        public CloudCommunicationStorageSpain(string blobFolder, ILogger logger, Guid uniqueClientId, ISpainStoreDataProvider spainStoreDataProvider, ICloudServer spainStoreCloudServer)
        {
            _dataProvider = spainStoreDataProvider ?? throw new ArgumentNullException(nameof(spainStoreDataProvider));
            _storageServer = spainStoreCloudServer ?? throw new ArgumentNullException(nameof(spainStoreCloudServer));
            // An empty Guid is rejected because the id scopes every metadata query and every
            // server call.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            _uniqueClientId = uniqueClientId;
            CommunicationStorage = new CloudCommunicationStorage(blobFolder, logger, _uniqueClientId, spainStoreDataProvider, spainStoreCloudServer);
            BlobFolder = blobFolder;
        }

        public CommunicationStorage CommunicationStorage { get; }

        public List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            // Each row is cast to BaiMetaDataModel, so a provider returning another IMetadataModel
            // type causes InvalidCastException.
            return _dataProvider.GetErrorDocuments(_uniqueClientId, onlyAsync).Select(b => ((BaiMetaDataModel)b).DocumentGuid).ToList();
        }

        /// <summary>
        /// Callable only through ICountryStorage. For each metadata row of the document it deletes
        /// the request blob, then the result blob when SentDate is set, and then the row itself. If
        /// a blob delete throws, that row stays in place.
        /// </summary>
        void ICountryStorage.DeleteErrorDocuments(Guid documentGuid)
        {
            List<IMetadataModel> documents = _dataProvider.GetMetaDataByDocumentGuid(_uniqueClientId, documentGuid).Select(x => (IMetadataModel)x).ToList();
            foreach (BaiMetaDataModel document in documents)
            {
                _storageServer.DeleteBlob(document.BlobFileName, _uniqueClientId.ToString());
                if (document.SentDate != null)
                {
                    string resultFileName = CloudCommunicationStorage.GetBlobResultFileName(document.BlobFileName, BlobFolder, document.HasError.Value ? CommunicationStorage.FileMoveReason.Error : CommunicationStorage.FileMoveReason.Success, document.SentAsync.Value);
                    _storageServer.DeleteBlob(resultFileName, _uniqueClientId.ToString());
                }
                _dataProvider.DeleteMetaData(document);
            }
        }

        public List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate)
        {
            // Returns full blob paths, not short names; how null bounds are treated is left to the
            // data provider.
            return _dataProvider.GetMetaDataBetween(_uniqueClientId, fromDate, tillDate).Select(b => ((BaiMetaDataModel)b).BlobFileName).ToList();
        }

        /// <summary>
        /// Writes a zip into the caller's stream holding each stored blob for the document number,
        /// plus the result blob of each sent row, and returns the entry count. For example, two
        /// rows with one of them sent give 3.
        /// </summary>
        public int GetStoredFiles(Stream stream, string documentNumber)
        {
            if (string.IsNullOrEmpty(documentNumber))
            {
                throw new ArgumentNullException(nameof(documentNumber));
            }
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            ZipOutputStream zipOut = new ZipOutputStream(stream);
            // The caller keeps ownership of the stream: closing the zip finishes the archive but
            // leaves the stream open.
            zipOut.IsStreamOwner = false;
            List<BaiMetaDataModel> bais = _dataProvider.GetMetaDataByDocumentNumber(_uniqueClientId, documentNumber).Select(x => (BaiMetaDataModel)x).ToList();
            int fileCount = 0;
            foreach (BaiMetaDataModel bai in bais)
            {
                _AddFileToZip(bai.BlobFileName, zipOut);
                fileCount++;
                if (bai.SentDate != null)
                {
                    string resultFileName = CloudCommunicationStorage.GetBlobResultFileName(bai.BlobFileName, BlobFolder, bai.HasError.Value ? CommunicationStorage.FileMoveReason.Error : CommunicationStorage.FileMoveReason.Success, bai.SentAsync.Value);
                    _AddFileToZip(resultFileName, zipOut);
                    fileCount++;
                }
            }

            // Close writes the zip's central directory, so the archive can be read only after this
            // point.
            zipOut.Flush();
            zipOut.Close();
            return fileCount;
        }

        public Stream OpenRead(string ticketBaiFile)
        {
            return _storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString());
        }

        public byte[] ReadAllBytes(string ticketBaiFile)
        {
            using (Stream downloadStream = _storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString()))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    downloadStream.CopyTo(ms);
                    downloadStream.Flush();
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// contentLength is the number of decoded characters, not the blob's byte size; the two
        /// differ for non-ASCII text.
        /// </summary>
        public string ReadAllText(string ticketBaiFile, out long contentLength)
        {
            using (StreamReader sr = new StreamReader(_storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString())))
            {
                string content = sr.ReadToEnd();
                contentLength = content.Length;
                return content;
            }
        }

        /// <summary>
        /// Returns the full blob path BlobFolder/shortFileName, which is the name later used to
        /// read, zip and delete the blob.
        /// </summary>
        public string WriteFile(string shortFileName, string content, Document.Document document)
        {
            var ticketBaiFile = BlobFolder + "/" + shortFileName;

            BaiMetaDataModel metaData = new BaiMetaDataModel
            {
                TerminalId = _uniqueClientId,
                BookDate = document.BookDate,
                DocumentGuid = document.DocumentGuid,
                DocumentNumber = document.DocumentNumber,
                DocumentType = document.DocumentType.ToString(),
                BlobFileName = ticketBaiFile
            };
            // The row is inserted before the upload, with SentDate, HasError and SentAsync left
            // unset.
            _dataProvider.InsertMetaData(metaData);

            using (Stream uploadStream = _storageServer.CreateUploadStream(ticketBaiFile, _uniqueClientId.ToString()))
            {
                using (StreamWriter sw = new StreamWriter(uploadStream))
                {
                    sw.Write(content);
                    // Flush pushes the buffered text into the upload stream before both usings
                    // dispose it.
                    sw.Flush();
                    return ticketBaiFile;
                }
            }
        }

        /// <summary>
        /// Adds one blob as a zip entry named by its last path segment, stamped with the current
        /// local time rather than the blob's own time, and copies it through a 4 KB buffer.
        /// </summary>
        private void _AddFileToZip(string fileName, ZipOutputStream zipOutputStream)
        {
            var ze = new ZipEntry(Path.GetFileName(fileName));
            ze.DateTime = DateTime.Now;
            zipOutputStream.PutNextEntry(ze);
            using (var stream = OpenRead(fileName))
            {
                var buffer = new byte[4096];
                StreamUtils.Copy(stream, zipOutputStream, buffer);
                zipOutputStream.CloseEntry();
            }
        }
    }
}
