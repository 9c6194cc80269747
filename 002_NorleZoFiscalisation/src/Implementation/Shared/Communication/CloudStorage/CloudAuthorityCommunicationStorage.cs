/*
 * Stores fiscal authority communication for one client by splitting it between a metadata
 * provider, which holds rows for documents, request groups and journals, and a cloud blob server,
 * which holds the content. A document is first queued as its own JSON blob plus a metadata row.
 * SetAccepted then packs the accepted documents and the authority response into one zip per
 * request, creates a group row and links each document row to it. SetFinished stores the final
 * response and copies per-document error flags. Reads look up the metadata to find the blob name,
 * so a document's read path changes once it is grouped, and every blob name is built by
 * _GetBlobName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Cloud.AzureBlob;
using NorleZo.Cloud.Shared;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudStorage
{
    /// <summary>
    /// Authority communication storage implementation based on the Cloud DocumentStore.
    /// </summary>
    internal class CloudAuthorityCommunicationStorage : AuthorityCommunicationStorageBase, IAuthorityCommunicationStorage
    {
        // Store-specific data provider for metadata and journal operations.
        private readonly IAuthorityCommunicationStoreDataProvider _dataProvider;
        /// <summary>
        /// Holds payloads, journal texts, group zips and marker blobs; every call in this class
        /// passes the client id string as its last argument.
        /// </summary>
        private readonly ICloudServer _cloudServer;

        /// <summary>
        /// Creates a new <see cref="CloudAuthorityCommunicationStorage"/>.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="uniqueClientId">Terminal/client id.</param>
        /// <param name="storeDataProvider">DocumentStore-specific data provider.</param>
        /// <param name="storeCloudServer">DocumentStore cloud server.</param>
        public CloudAuthorityCommunicationStorage(
            ILogger logger,
            Guid uniqueClientId,
            IAuthorityCommunicationStoreDataProvider storeDataProvider,
            ICloudServer storeCloudServer)
            : base(logger, uniqueClientId)
        {
            // Both dependencies are checked once here, so no other method tests them for null.
            _dataProvider = storeDataProvider ?? throw new ArgumentNullException(nameof(storeDataProvider));
            _cloudServer = storeCloudServer ?? throw new ArgumentNullException(nameof(storeCloudServer));
        }

        /// <summary>
        /// Queues a new document: rejects an empty id, null data and any id that already has a
        /// metadata row, then uploads the payload as JSON and records a metadata row with a unique
        /// queue date.
        /// </summary>
        public void AddDocumentToQueue(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            if (documentTransferData == null)
            {
                throw new ArgumentNullException("Document transfer data must not be null.", nameof(documentTransferData));
            }

            // A second call with the same identifier fails here, before anything is uploaded.
            if (_dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, false) != null)
            {
                throw new Exception("Invalid attempt to add a document to the queue twice!");
            }

            // The date moves forward one millisecond at a time until the provider reports it
            // unused for this client. For example, if UtcNow and UtcNow+1 ms are taken, UtcNow+2
            // ms is used. Millisecond steps match the fff precision of the blob name, so each
            // queued document gets its own timestamp.
            DateTimeOffset documentDate = DateTimeOffset.UtcNow;
            while (!_dataProvider.IsUniqueQueueDate(_uniqueClientId, documentDate))
            {
                documentDate = documentDate.AddMilliseconds(1);
            }

            // This name is stored as TempBlobFileName, which GetDocumentContent reads while the
            // document has no group.
            string blobName = _GetBlobName("acqueue", documentIdentifier, documentDate, ".raw");

            DtoAuthComMetaData metaData = new DtoAuthComMetaData
            {
                DocumentGuid = documentIdentifier,
                TerminalId = _uniqueClientId,
                DocumentDate = documentDate,
                TempBlobFileName = blobName,
            };
            // The upload comes before CreateMetaData, so a failed upload throws before any
            // metadata row exists.
            _cloudServer.UploadJsonObject(documentTransferData, blobName, _uniqueClientId.ToString());

            _dataProvider.CreateMetaData(metaData);
        }

        /// <summary>
        /// Writes journal text to a blob and a journal row. A usable request id attaches the entry
        /// to that request's group; otherwise it is attached to the document's own metadata row.
        /// </summary>
        public void AddJournalEntry(Guid? documentIdentifier, Guid? requestIdentifier, string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                throw new ArgumentException("Journal entry content must not be null or whitespace.", nameof(content));
            }

            // At least one identifier must be present and non-empty. For example, a null document
            // id together with a Guid.Empty request id throws here.
            if ((!documentIdentifier.HasValue || documentIdentifier == Guid.Empty) && (!requestIdentifier.HasValue || requestIdentifier == Guid.Empty))
            {
                throw new ArgumentException("Both document and response identifiers must not be empty.", nameof(documentIdentifier));
            }

            // A request id that is Guid.Empty counts as missing, as in the local storage.
            if (!requestIdentifier.HasValue || requestIdentifier == Guid.Empty)
            {
                // documentIdentifier.Value cannot fail here, because with no usable request id the
                // check above guaranteed a document id.
                DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier.Value, false, false);
                if (metaData == null)
                {
                    throw new Exception($"No metadata found for document {documentIdentifier} and client {_uniqueClientId}.");
                }

                DtoAuthComMetaDataJournal journalEntry = new DtoAuthComMetaDataJournal
                {
                    DocAuthComMetaDataId = metaData.DocAuthComMetaDataId,
                    JournalDate = DateTimeOffset.UtcNow,
                };
                // Document journals share the acqueue folder with queued payloads and differ only
                // by extension, for example {timestamp}_{id}.jour.acqueue beside
                // {timestamp}_{id}.raw.acqueue.
                journalEntry.TempBlobFileName = _GetBlobName("acqueue", documentIdentifier.Value, journalEntry.JournalDate, ".jour");

                _cloudServer.UploadStringContent(content, journalEntry.TempBlobFileName, _uniqueClientId.ToString());
                _dataProvider.CreateMetaDataJournal(journalEntry);
            }
            else
            {
                DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, requestIdentifier.Value);
                if (groupMetaData == null)
                {
                    throw new Exception($"No metadata found for request {requestIdentifier} and client {_uniqueClientId}.");
                }

                DtoAuthComGroupMetaDataJournal journalEntry = new DtoAuthComGroupMetaDataJournal
                {
                    DocAuthComGroupMetaDataId = groupMetaData.DocAuthComGroupMetaDataId,
                    JournalDate = DateTimeOffset.UtcNow,
                };
                // Group journals go to acjour, and the name uses the document id when one is
                // given, otherwise the request id.
                journalEntry.BlobFileName = _GetBlobName("acjour", documentIdentifier ?? requestIdentifier.Value, journalEntry.JournalDate, ".jour");

                _cloudServer.UploadStringContent(content, journalEntry.BlobFileName, _uniqueClientId.ToString());
                _dataProvider.CreateGroupMetaDataJournal(journalEntry);
            }
        }

        /// <summary>
        /// Soft delete: the metadata row stays and gets a DeletedDateTime, and an empty marker blob
        /// named after the deletion time is written to acdeleted. No payload blob is removed here.
        /// </summary>
        public void DeleteDocument(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, false);

            if (metaData == null)
            {
                throw new InvalidOperationException($"Document with identifier '{documentIdentifier}' not found");
            }

            // IsDocumentDeleted reports a document as deleted from this timestamp.
            metaData.DeletedDateTime = DateTimeOffset.UtcNow;
            _dataProvider.UpdateMetaData(metaData);

            string blobName = _GetBlobName("acdeleted", documentIdentifier, metaData.DeletedDateTime.Value, ".del");
            _cloudServer.UploadStringContent(string.Empty, blobName, _uniqueClientId.ToString());
        }

        /// <summary>
        /// Reads the final response that SetFinished uploaded and recorded in
        /// GroupResultBlobFileName. An unknown request id throws KeyNotFoundException.
        /// </summary>
        public AuthorityFinalResponse GetAuthorityFinalResponse(Guid requestIdentifier)
        {
            DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, requestIdentifier);
            if (groupMetaData == null)
            {
                throw new KeyNotFoundException($"No final response found for request {requestIdentifier} and client {_uniqueClientId}.");
            }

            return _cloudServer.GetJsonObject<AuthorityFinalResponse>(groupMetaData.GroupResultBlobFileName, _uniqueClientId.ToString());
        }

        public string GetAuthorityIntermediateResponse(Guid requestIdentifier)
        {
            DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, requestIdentifier);
            if (groupMetaData == null)
            {
                throw new KeyNotFoundException($"No metadata found for request {requestIdentifier} and client {_uniqueClientId}.");
            }

            // Reads the response.raw entry from the request's zip, the archive SetAccepted wrote
            // through CreateAcceptedZip together with the authority response content.
            return _cloudServer.GetStringContentFromZip("response.raw", groupMetaData.GroupBlobFileName, _uniqueClientId.ToString());
        }

        /// <summary>
        /// Picks the read path by group state: a queued document is read from its own JSON blob,
        /// and a grouped one from an entry inside the group's zip. A missing row or missing content
        /// throws KeyNotFoundException.
        /// </summary>
        public override AuthorityCommunicationTransferData GetDocumentContent(Guid documentIdentifier, Guid? requestIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            (DtoAuthComMetaData metaData, DtoAuthComGroupMetaData groupMetaData) = _dataProvider.GetMetaDataWithGroup(_uniqueClientId, documentIdentifier);

            if (metaData == null)
            {
                throw new KeyNotFoundException($"No entry found for documentIdentifier '{documentIdentifier}'.");
            }

            if (groupMetaData == null)
            {
                AuthorityCommunicationTransferData result = _cloudServer.GetJsonObject<AuthorityCommunicationTransferData>(metaData.TempBlobFileName, _uniqueClientId.ToString());
                return result ?? throw new KeyNotFoundException($"No entry found for file '{metaData.TempBlobFileName}'.");
            }
            else
            {
                // The entry name is rebuilt from the stored document date in the 17-digit
                // yyyyMMddHHmmssfff form, giving {timestamp}_{documentId}.raw. This is the same
                // stem as the queue blob, without the folder suffix.
                string dateTimeString = metaData.DocumentDate.ToString("yyyyMMddHHmmssfff");
                string fileName = $"{dateTimeString}_{documentIdentifier}.raw";
                AuthorityCommunicationTransferData result = _cloudServer.GetJsonObjectFromZip<AuthorityCommunicationTransferData>(fileName, groupMetaData.GroupBlobFileName, _uniqueClientId.ToString());
                return result ?? throw new KeyNotFoundException($"No entry found for file '{fileName}' in zip '{groupMetaData.GroupBlobFileName}'.");
            }
        }

        public DateTimeOffset? GetDocumentDate(Guid documentIdentifier, Guid? requestIdentifier)
        {
            // The public overload always searches with onlySearchInQueued set to false.
            return GetDocumentDate(documentIdentifier, requestIdentifier, false);
        }

        /// <summary>
        /// Returns null instead of throwing when no metadata row matches.
        /// </summary>
        protected override DateTimeOffset? GetDocumentDate(Guid documentIdentifier, Guid? requestIdentifier, bool onlySearchInQueued)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, false);

            return metaData?.DocumentDate;
        }

        public IDictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)> GetDocumentIdentifiers(AuthorityDocumentStatus status, DateTimeOffset? from = null, DateTimeOffset? to = null)
        {
            // Returns all matching documents for this client, keyed by document id. The trailing 0
            // and false differ from the 1 and true that GetLastFinalResponse passes to the same
            // query.
            return _dataProvider.GetDocumentIdentifiers(_uniqueClientId, status, from, to, 0, false);
        }

        public int GetJournalEntryCountForQueuedDocument(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // Count() enumerates the provider's journal rows without downloading any journal blob.
            return _dataProvider.GetQueuedDocumentJournalEntries(_uniqueClientId, documentIdentifier).Count();
        }

        public override IEnumerable<AuthorityJournalEntry> GetQueuedDocumentJournalContent(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            IEnumerable<DtoAuthComMetaDataJournal> journalEntries = _dataProvider.GetQueuedDocumentJournalEntries(_uniqueClientId, documentIdentifier);

            // The projection is lazy, so each journal blob is downloaded only when its item is
            // enumerated, and again on every new enumeration of the result.
            return journalEntries.Select(s => new AuthorityJournalEntry
            {
                JournalDate = s.JournalDate,
                DocumentOrRequestIdentifier = documentIdentifier,
                Content = _cloudServer.GetStringContent(s.TempBlobFileName,_uniqueClientId.ToString()),
            });
        }

        public Guid GetRequestIdentifier(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, false);
            // A document with no row, or one not yet linked to a group, yields Guid.Empty and a
            // warning instead of an exception.
            if (metaData == null || !metaData.DocAuthComGroupMetaDataId.HasValue)
            {
                _logger.LogWarning($"No metadata found or no group assigned for document {documentIdentifier} and client {_uniqueClientId}.");
                return Guid.Empty;
            }

            DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaData(_uniqueClientId, metaData.DocAuthComGroupMetaDataId.Value);
            return groupMetaData?.RequestGuid ?? Guid.Empty;
        }

        /// <summary>
        /// Determines whether a document identifier is used for a deleted document.
        /// </summary>
        public bool IsDocumentDeleted(Guid documentIdentifier)
        {
            // This is the only GetMetaData call in the class that passes true as its last
            // argument. There is also no empty-id check here.
            DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, true);
            if (metaData == null)
            {
                return false;
            }

            return metaData.DeletedDateTime.HasValue;
        }

        /// <summary>
        /// Moves a batch of documents from queued to sent under one request id, in this order:
        /// validate, write the zip, create the group row, link each document, then run the shared
        /// cleanup.
        /// </summary>
        public void SetAccepted(Guid requestIdentifier, IEnumerable<Guid> documentIdentifiers, string authorityResponseContent)
        {
            if (requestIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Response identifier must not be empty.", nameof(requestIdentifier));
            }

            if (documentIdentifiers == null)
            {
                throw new ArgumentNullException(nameof(documentIdentifiers));
            }

            if (!documentIdentifiers.Any())
            {
                throw new ArgumentException("Document identifiers must not be empty.", nameof(documentIdentifiers));
            }

            if (string.IsNullOrWhiteSpace(authorityResponseContent))
            {
                throw new ArgumentException("Authority response content must not be null or whitespace.", nameof(authorityResponseContent));
            }

            // Each request id may create only one group per client, so a repeated call fails here
            // before any blob is written.
            if (_dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, requestIdentifier) != null)
            {
                throw new InvalidOperationException($"A Group with request identifier {requestIdentifier} already exists for client {_uniqueClientId}.");
            }

            DtoAuthComGroupMetaData groupMetaData = new DtoAuthComGroupMetaData
            {
                RequestGuid = requestIdentifier,
                SentDate = DateTimeOffset.UtcNow,
            };

            // For example, the name is acdata/{timestamp}_{requestId}.zip.acdata, with the
            // timestamp taken from SentDate.
            groupMetaData.GroupBlobFileName = _GetBlobName("acdata", requestIdentifier, groupMetaData.SentDate, ".zip");

            // The using block disposes the upload stream before the group row is created.
            using (Stream archiveStream = _cloudServer.CreateUploadStream(groupMetaData.GroupBlobFileName, _uniqueClientId.ToString()))
            {
                CreateAcceptedZip(archiveStream, requestIdentifier, documentIdentifiers, authorityResponseContent);
            }

            // The returned DTO replaces the local one because the documents below are linked
            // through its DocAuthComGroupMetaDataId.
            groupMetaData = _dataProvider.CreateGroupMetaData(groupMetaData);

            // documentIdentifiers is enumerated by Any, by CreateAcceptedZip and here, so it must
            // yield the same items each time. If a document has no row, the exception leaves the
            // zip, the group row and any documents already linked in place.
            foreach (Guid documentIdentifier in documentIdentifiers)
            {
                DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentIdentifier, null, false);
                if (metaData == null)
                {
                    throw new Exception($"No metadata found for document {documentIdentifier} and client {_uniqueClientId}.");
                }

                metaData.DocAuthComGroupMetaDataId = groupMetaData.DocAuthComGroupMetaDataId;
                _dataProvider.UpdateMetaData(metaData);
            }

            // Runs only after every document is linked, and receives the group zip name along with
            // the server, client id and logger.
            SharedCommuncation.DeleteDocumentFilesFromCloudStorage(_cloudServer, _uniqueClientId, groupMetaData.GroupBlobFileName, _logger);
        }

        /// <summary>
        /// Records the authority's final answer. It uploads the answer as JSON to acdone and stores
        /// that blob name on the group, where GetAuthorityFinalResponse and GetLastFinalResponse
        /// find it. It then copies each answer's HasError onto its document row.
        /// </summary>
        public void SetFinished(Guid requestIdentifier, AuthorityFinalResponse authorityFinalResponse)
        {
            if (requestIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Response identifier must not be empty.", nameof(requestIdentifier));
            }

            if (authorityFinalResponse == null)
            {
                throw new ArgumentNullException(nameof(authorityFinalResponse));
            }

            DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, requestIdentifier);

            if (groupMetaData == null)
            {
                throw new KeyNotFoundException($"No group metadata found for response identifier {requestIdentifier} and client {_uniqueClientId}.");
            }

            groupMetaData.ResponseDate = DateTimeOffset.UtcNow;

            string blobName = _GetBlobName("acdone", requestIdentifier, groupMetaData.ResponseDate.Value, ".jour");
            _cloudServer.UploadJsonObject(authorityFinalResponse, blobName, _uniqueClientId.ToString());

            groupMetaData.GroupResultBlobFileName = blobName;
            _dataProvider.UpdateGroupMetaData(groupMetaData);

            // Answers are matched to document rows by DocumentIdentifier. An answer for an unknown
            // document throws after the group row has already been updated.
            foreach (AuthorityDocumentAnswer documentAnswer in authorityFinalResponse.DocumentAnswers)
            {
                DtoAuthComMetaData metaData = _dataProvider.GetMetaData(_uniqueClientId, documentAnswer.DocumentIdentifier, null, false);
                if (metaData == null)
                {
                    throw new Exception($"No metadata found for document {documentAnswer.DocumentIdentifier} and client {_uniqueClientId}.");
                }

                metaData.HasError = documentAnswer.HasError;
                _dataProvider.UpdateMetaData(metaData);
            }
        }

        public void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            // No local cloud credentials should be updated in database storage
        }

        public AuthorityFinalResponse GetLastFinalResponse()
        {
            // Queries Success or Error documents, passing 1 and true, then reads the group result
            // of the first entry returned. The method returns null when nothing is found.
            var docIdentifiers = _dataProvider.GetDocumentIdentifiers(_uniqueClientId, AuthorityDocumentStatus.Success | AuthorityDocumentStatus.Error, null, null, 1, true);
            if (docIdentifiers == null || docIdentifiers.Count == 0)
            {
                return null; // No documents found
            }

            // RequestIdentifier!.Value throws InvalidOperationException if that entry has no
            // request id.
            DtoAuthComGroupMetaData groupMetaData = _dataProvider.GetGroupMetaDataByRequestIdentifier(_uniqueClientId, docIdentifiers.First().Value.RequestIdentifier!.Value);
            if (groupMetaData == null)
            {
                throw new KeyNotFoundException($"No final response found for request {docIdentifiers.First().Value.RequestIdentifier!.Value} and client {_uniqueClientId}.");
            }

            return _cloudServer.GetJsonObject<AuthorityFinalResponse>(groupMetaData.GroupResultBlobFileName, _uniqueClientId.ToString());
        }

        /// <summary>
        /// Builds the cloud blob/file name for an authority communication item.
        /// </summary>
        /// <param name="blobExtensionFolder">Blob folder which is also used as name suffix, for example "acqueue".</param>
        /// <param name="identifier">Document or request identifier.</param>
        /// <param name="createDateTime">Timestamp used to build the unique blob file name.</param>
        /// <param name="extension">File extension including the leading dot.</param>
        /// <returns>Cloud blob/file name.</returns>
        private string _GetBlobName(string blobExtensionFolder, Guid identifier, DateTimeOffset createDateTime, string extension)
        {
            if (string.IsNullOrEmpty(blobExtensionFolder))
            {
                throw new ArgumentException("Blob extension folder must not be null or empty.", nameof(blobExtensionFolder));
            }

            if (identifier == Guid.Empty)
            {
                throw new ArgumentException("Identifier must not be empty.", nameof(identifier));
            }

            if (string.IsNullOrEmpty(extension))
            {
                throw new ArgumentException("Extension must not be null or empty.", nameof(extension));
            }

            // Every caller in this class passes a time derived from UtcNow, so the 17 digits are
            // UTC with millisecond precision.
            string dateTimeString = createDateTime.ToString("yyyyMMddHHmmssfff");
            // The folder is repeated as a final suffix. For example, folder acqueue, extension
            // .raw and timestamp T give acqueue, the platform separator, then T_{id}.raw.acqueue,
            // where the D format writes the guid as hyphenated hex.
            string fileName = $"{dateTimeString}_{identifier:D}{extension}.{blobExtensionFolder}";

            return Path.Combine(blobExtensionFolder, fileName);
        }
    }
}
