/*
 * Stores fiscal document files for one client in cloud blob storage and keeps a metadata row for
 * each file in a data provider, so files can be found by document guid, document number or date
 * range. WriteFile records the metadata and then uploads the content under BlobFolder. Every blob
 * call is scoped by the client id string. Once a metadata row has a SentDate, a second result blob
 * name is derived through CloudCommunicationStorage.GetBlobResultFileName, and both deletion and
 * zip export handle that name along with the original file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Canada.Model.Database;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific;
using NorleZo.Fiscalisation.Model.Document;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace NorleZo.Fiscalisation.Implementation.Lithuania;

class CloudCommunicationStorageLithuania : ICountryStorage
{
    public string BlobFolder;
    private readonly ILogger _logger;
    private readonly IStoreDataProvider _dataProvider;
    private readonly ICloudServer _storageServer;
    private readonly Guid _uniqueClientId;

    public CommunicationStorage CommunicationStorage { get; }

    /// <summary>
    /// Guid.Empty is rejected like a null argument. The logger is only passed on to the inner
    /// CloudCommunicationStorage built from the same arguments.
    /// </summary>
    public CloudCommunicationStorageLithuania(string blobFolder, ILogger logger, Guid uniqueClientId, IStoreDataProvider storeDataProvider, ICloudServer spainStoreCloudServer)
    {
        _dataProvider = storeDataProvider ?? throw new ArgumentNullException("storeDataProvider");
        _storageServer = spainStoreCloudServer ?? throw new ArgumentNullException("spainStoreCloudServer");

        if (uniqueClientId == Guid.Empty)
        {
            throw new ArgumentNullException("uniqueClientId");
        }

        _uniqueClientId = uniqueClientId;

        CommunicationStorage = new CloudCommunicationStorage(blobFolder, logger, _uniqueClientId, storeDataProvider, spainStoreCloudServer);

        BlobFolder = blobFolder;
    }

    public List<Guid> GetErrorDocuments(bool onlyAsync)
    {
        // Each row is cast to FiscalFileMetadataModel, so a row of any other type throws
        // InvalidCastException.
        return _dataProvider.GetErrorDocuments(_uniqueClientId, onlyAsync).Select(b => ((FiscalFileMetadataModel)b).DocumentGuid).ToList();
    }

    void ICountryStorage.DeleteErrorDocuments(Guid documentGuid)
    {
        // ToList loads all rows first, so the loop below deletes metadata without still
        // enumerating the provider query.
        List<FiscalFileMetadataModel> metaDataByDocumentGuid = _dataProvider.GetMetaDataByDocumentGuid(_uniqueClientId, documentGuid).Select(x => (FiscalFileMetadataModel)x).ToList();

        foreach (FiscalFileMetadataModel item in metaDataByDocumentGuid)
        {
            _storageServer.DeleteBlob(item.BlobFileName, _uniqueClientId.ToString());

            // A result blob name is derived only for sent rows, where HasError and SentAsync must
            // hold values, since .Value throws InvalidOperationException on null. HasError picks
            // the Error or Done reason for the name.
            if (item.SentDate.HasValue)
            {
                string blobResultFileName = CloudCommunicationStorage.GetBlobResultFileName(item.BlobFileName, BlobFolder, item.HasError.Value ? CommunicationStorage.FileMoveReason.Error : CommunicationStorage.FileMoveReason.Done, item.SentAsync.Value);
                _storageServer.DeleteBlob(blobResultFileName, _uniqueClientId.ToString());
            }
            // The row is deleted after its blobs, so if a DeleteBlob call throws, the metadata
            // stays and a later call can find the document again.
            _dataProvider.DeleteMetaData(item);
        }
    }

    public List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate)
    {
        return _dataProvider.GetMetaDataBetween(_uniqueClientId, fromDate, tillDate).Select(b => ((FiscalFileMetadataModel)b).BlobFileName).ToList();
    }

    public int GetStoredFiles(Stream stream, string documentNumber)
    {
        if (string.IsNullOrEmpty(documentNumber))
        {
            throw new ArgumentNullException("documentNumber");
        }

        if (stream == null)
        {
            throw new ArgumentNullException("stream");
        }

        ZipOutputStream zipOutputStream = new ZipOutputStream(stream);
        // The caller's stream stays open after the zip is closed, so the caller can still rewind
        // or send it.
        zipOutputStream.IsStreamOwner = false;

        List<FiscalFileMetadataModel> metaDataByDocumentNumber = _dataProvider.GetMetaDataByDocumentNumber(_uniqueClientId, documentNumber).Select(x => (FiscalFileMetadataModel)x).ToList();

        // Counts zip entries, not rows. For example, two rows of which one was sent give 2 + 1 = 3
        // entries.
        int fileCount = 0;
        foreach (FiscalFileMetadataModel fiscalFileMetadataModel in metaDataByDocumentNumber)
        {
            _AddFileToZip(fiscalFileMetadataModel.BlobFileName, zipOutputStream);
            fileCount++;
            if (fiscalFileMetadataModel.SentDate.HasValue)
            {
                string blobResultFileName = CloudCommunicationStorage.GetBlobResultFileName(fiscalFileMetadataModel.BlobFileName, BlobFolder, fiscalFileMetadataModel.HasError.Value ? CommunicationStorage.FileMoveReason.Error : CommunicationStorage.FileMoveReason.Done, fiscalFileMetadataModel.SentAsync.Value);
                _AddFileToZip(blobResultFileName, zipOutputStream);
                fileCount++;
            }
        }

        ((Stream)zipOutputStream).Flush();
        ((Stream)zipOutputStream).Close();

        return fileCount;
    }

    public Stream OpenRead(string ticketBaiFile)
    {
        return _storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString());
    }

    public byte[] ReadAllBytes(string ticketBaiFile)
    {
        using Stream src = _storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString());
        using MemoryStream memoryStream = new MemoryStream();
        src.CopyTo(memoryStream);
        src.Flush();
        return memoryStream.ToArray();
    }

    public string ReadAllText(string ticketBaiFile, out long contentLength)
    {
        using StreamReader streamReader = new StreamReader(_storageServer.CreateDownloadStream(ticketBaiFile, _uniqueClientId.ToString()));
        string result = streamReader.ReadToEnd();
        // The length is the count of decoded characters, which can differ from the blob's byte
        // size.
        contentLength = result.Length;
        return result;
    }

    public string WriteFile(string shortFileName, string content, Document document)
    {
        // With BlobFolder "fiscal" and "a.xml" this gives "fiscal/a.xml". That full name is stored
        // in the metadata, used as the upload name and returned.
        string fullName = BlobFolder + "/" + shortFileName;
        FiscalFileMetadataModel entity = new FiscalFileMetadataModel
        {
            TerminalId = _uniqueClientId,
            BookDate = document.BookDate,
            DocumentGuid = document.DocumentGuid,
            DocumentNumber = document.DocumentNumber,
            DocumentType = document.DocumentType.ToString(),
            BlobFileName = fullName,
        };
        // The metadata row is inserted before the content is uploaded.
        _dataProvider.InsertMetaData(entity);

        using Stream stream = _storageServer.CreateUploadStream(fullName, _uniqueClientId.ToString());
        using StreamWriter streamWriter = new StreamWriter(stream);
        streamWriter.Write(content);
        streamWriter.Flush();

        return fullName;
    }

    void _AddFileToZip(string fileName, ZipOutputStream zipOutputStream)
    {
        // Only the last path segment names the entry, so "fiscal/a.xml" appears in the zip as
        // "a.xml".
        ZipEntry zipEntry = new ZipEntry(Path.GetFileName(fileName));
        zipEntry.DateTime = DateTime.Now;
        zipOutputStream.PutNextEntry(zipEntry);

        using Stream src = OpenRead(fileName);
        // The blob is streamed into the current entry through a 4096-byte buffer rather than
        // loaded whole.
        StreamUtils.Copy(src, zipOutputStream, new byte[4096]);
        zipOutputStream.CloseEntry();
    }
}
