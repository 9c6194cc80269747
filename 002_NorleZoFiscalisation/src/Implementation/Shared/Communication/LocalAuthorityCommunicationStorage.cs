/*
 * Keeps one client's fiscal documents on local disk as they move through submission to an
 * authority, and copies each written file to a cloud upload folder. A document starts as a JSON
 * .raw file in the queue. SetAccepted bundles accepted documents into a zip in the sent folder and
 * clears their queue files. SetFinished moves that zip to a per-year folder under done and writes
 * the final response beside it as JSON. Files this class creates are named by a 17-digit UTC
 * millisecond stamp, an underscore and a GUID, so lookups search by GUID pattern and parse dates
 * back out of names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.FileStorage;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Helpers;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    /// <summary>
    /// Only the queue folder is created up front. The sent, deleted, done and journal folders
    /// appear when first written, so most readers check Directory.Exists before scanning them.
    /// </summary>
    internal class LocalAuthorityCommunicationStorage : AuthorityCommunicationStorageBase, IAuthorityCommunicationStorage
    {
        private readonly string _queueFolderPath;
        private readonly string _sentFolderPath;
        private readonly string _deletedFolderPath;
        /// <summary>
        /// This is the authcom folder below the configured path, not the path passed in; every
        /// other folder of this class sits below it.
        /// </summary>
        private readonly string _destinationFolderPath;
        private readonly FiscalClient _fiscalClient;
        /// <summary>
        /// Mutable so UpdateCloudCredentials can replace them at run time; either may be null, and
        /// uploads then still go ahead after a warning.
        /// </summary>
        private string? _cloudApiKey;
        private string? _cloudApiSecret;

        private readonly IAuthorityCommunicationLicensingHelper _licensingHelper;
        private readonly IAuthorityCommunicationCloudServiceHelper _cloudServiceHelper;

        /// <summary>
        /// The base constructor runs before any check here, so a null client fails with
        /// NullReferenceException when UniqueClientId is read, ahead of the helper and path checks.
        /// </summary>
        public LocalAuthorityCommunicationStorage(
            ILogger logger,
            string destinationFolderPath,
            FiscalClient client,
            string? cloudApiKey,
            string? cloudApiSecret,

            IAuthorityCommunicationLicensingHelper licensingHelper,
            IAuthorityCommunicationCloudServiceHelper cloudServiceHelper)
            : base(logger, client.UniqueClientId)
        {
            _licensingHelper = licensingHelper ?? throw new ArgumentNullException(nameof(licensingHelper));
            _cloudServiceHelper = cloudServiceHelper ?? throw new ArgumentNullException(nameof(cloudServiceHelper));

            // A path that is only whitespace also throws ArgumentNullException here, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(destinationFolderPath))
            {
                throw new ArgumentNullException(nameof(destinationFolderPath));
            }

            _fiscalClient = client;
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;

            _destinationFolderPath = Path.Combine(destinationFolderPath, "authcom");
            _queueFolderPath = Path.Combine(_destinationFolderPath, FiscalStatusFolderNames.QueueFolder());
            _sentFolderPath = Path.Combine(_destinationFolderPath, FiscalStatusFolderNames.SentFolder());
            _deletedFolderPath = Path.Combine(_destinationFolderPath, FiscalStatusFolderNames.DeletedFolder());

            // AddDocumentToQueue and _FindQueuedDocuments scan the queue without checking that it
            // exists, so it must be made here; CreateDirectory also makes authcom and does nothing
            // if the folders are already there.
            Directory.CreateDirectory(_queueFolderPath);
        }

        /// <summary>
        /// Adds a document to the queue.
        /// </summary>
        /// <param name="documentIdentifier">
        /// Identifier of the document to add to the queue.
        /// Document identifiers from different clients can be the same.
        /// </param>
        /// <exception cref="IOException">
        /// In case the destination file already exists, doesn't exist or doesn't have permissions.
        /// Also in case something unexpected happens during file writing or upload to cloud.
        /// </exception>
        /// <param name="documentTransferData">Document data to add to the queue.</param>
        public void AddDocumentToQueue(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            if (documentTransferData == null)
            {
                throw new ArgumentNullException(nameof(documentTransferData), "Document transfer data must not be null.");
            }

            // The match covers every extension in the queue folder and its subfolders, so a queued
            // journal note under this identifier also counts as a prior add and makes this throw.
            if (_FindFiles(documentIdentifier, _queueFolderPath).Any())
            {
                throw new Exception("Invalid attempt to add a document to the queue twice!");
            }

            // The stamp comes from UtcNow and is moved forward by milliseconds until no other .raw
            // file in the queue carries it, so two documents queued in the same millisecond get
            // distinct names.
            var destinationFileName = _GetFileNameWithUniqueTimestamp(_queueFolderPath, documentIdentifier, DateTimeOffset.UtcNow, ".raw");
            var destinationFileFullPath = Path.Combine(_queueFolderPath, destinationFileName);

            // Write document transfer data to local storage.
            var content = JsonConvert.SerializeObject(documentTransferData);
            // The JSON is written before the cloud copy, so if the upload throws the queued file
            // stays, and calling this again for the same document throws at the duplicate check
            // above.
            FileOperation.WriteAllTextWithoutBuffering(destinationFileFullPath, content);

            // Upload of cloud storage
            UploadFileToCloud(destinationFileFullPath);
        }

        /// <summary>
        /// Only the JSON is uploaded here; the zip itself was uploaded by SetAccepted when it was
        /// written.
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

            // Throws KeyNotFoundException when no sent zip exists for the request and
            // InvalidOperationException when more than one does, which is why the null-forgiving
            // uses below hold.
            var sentZipFile = _GetSentZipFile(requestIdentifier, true);

            // Extract the local time part of the file name and create a new folder based on that.
            var timing = _ExtractDateTimeAndGuidFromFileName(sentZipFile!);
            // The year comes from the UTC stamp in the zip name, not from local time, so a zip
            // stamped late on the last UTC day of a year goes into that year's folder.
            var folderName = timing.Item1.Year.ToString();
            var doneFolder = Path.Combine(_destinationFolderPath, FiscalStatusFolderNames.DoneFolder(folderName));
            Directory.CreateDirectory(doneFolder);

            var newFinalZipFile = Path.Combine(doneFolder, Path.GetFileName(sentZipFile!));

            // To avoid the same file to be moved to the soon-to-be-created folder.
            var filesInDoneFolder = Directory.EnumerateFiles(doneFolder, $"*_{requestIdentifier}{FiscalStatusFileExtension.SentZip}");
            // The pattern ignores the stamp, so any finished zip for this request already in the
            // year folder blocks the move, not only one with the identical name.
            if (filesInDoneFolder.Any())
            {
                throw new IOException($"A file with the same name already exists in the final folder: '{newFinalZipFile}'.");
            }

            // Local storage move the zip to the Done folder, a sub-subfolder based on the date and save the content of the AuthorityFinalResponse to a Json file.
            File.Move(sentZipFile!, newFinalZipFile);
            // ChangeExtension swaps only the last extension and keeps stamp and request
            // identifier, so readers can find the JSON from the zip path and the zip from the JSON
            // path.
            var finalContentFileName = Path.ChangeExtension(newFinalZipFile, FiscalStatusFileExtension.DoneJson);
            FileOperation.WriteAllTextWithoutBuffering(finalContentFileName, JsonConvert.SerializeObject(authorityFinalResponse));

            // Upload to cloud API
            UploadFileToCloud(finalContentFileName);
        }

        /// <summary>
        /// Unlike the status queries this does not consult the deleted markers for sent zips, so a
        /// deleted document that still sits in a sent zip is returned; in done,
        /// _ReturnZipEntryIfExistsInJson skips deleted documents.
        /// </summary>
        public override AuthorityCommunicationTransferData? GetDocumentContent(Guid documentIdentifier, Guid? requestIdentifier)
        {
            var foundDocument = _FindDocument(documentIdentifier, requestIdentifier, false);
            // An empty Item2 means not found. An empty Item1 means Item2 is a queue file path, not
            // a zip entry, and _ReadFileOrEntryContent then reads that file directly.
            if (!string.IsNullOrWhiteSpace(foundDocument.Item2))
            {
                var content = _ReadFileOrEntryContent(foundDocument.Item2, foundDocument.Item1);
                return JsonConvert.DeserializeObject<AuthorityCommunicationTransferData>(content!);
            }
            throw new KeyNotFoundException($"No document found for identifier {documentIdentifier}.");
        }

        /// <summary>
        /// Returns the response.raw entry of the request's zip, looked up in sent first and then in
        /// done; a zip without that entry makes _ReadFileOrEntryContent throw KeyNotFoundException.
        /// </summary>
        public string? GetAuthorityIntermediateResponse(Guid requestIdentifier)
        {
            // False makes a missing sent zip return null instead of throwing, so the done lookup
            // can run; more than one sent zip still throws.
            var responseFile = _GetSentZipFile(requestIdentifier, false);

            if (string.IsNullOrWhiteSpace(responseFile))
            {
                responseFile = _GetDoneZipFile(requestIdentifier);
            }

            if (!string.IsNullOrWhiteSpace(responseFile))
            {
                return _ReadFileOrEntryContent("response.raw", responseFile);
            }
            throw new KeyNotFoundException($"No document found for identifier {requestIdentifier}.");
        }

        /// <summary>
        /// A request still in sent, or a done zip with no JSON beside it, ends in
        /// KeyNotFoundException; null comes back only if the JSON itself deserializes to null.
        /// </summary>
        public AuthorityFinalResponse? GetAuthorityFinalResponse(Guid requestIdentifier)
        {
            var doneZip = _GetDoneZipFile(requestIdentifier);
            if (!string.IsNullOrWhiteSpace(doneZip))
            {
                var jsonFile = Path.ChangeExtension(doneZip, FiscalStatusFileExtension.DoneJson);
                if (File.Exists(jsonFile))
                {
                    var fileContent = File.ReadAllText(jsonFile);
                    return JsonConvert.DeserializeObject<AuthorityFinalResponse>(fileContent);
                }
            }

            throw new KeyNotFoundException($"No final response found for request {requestIdentifier}.");
        }

        /// <summary>
        /// Returns the AuthorityRequestResponse request identifier for a document identifier, or Guid.Empty if it's not found.
        /// </summary>
        /// <param name="documentIdentifier">DocumentIdentifier to find in any AuthorityRequestResponse, stored in the sent and done folders.</param>
        /// <exception cref="ArgumentException">If the args are wrong.</exception>
        public Guid GetRequestIdentifier(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // Deletion never touches sent or done files, so this check is what makes a deleted
            // document yield Guid.Empty even while a zip still holds it.
            if (IsDocumentDeleted(documentIdentifier))
            {
                return Guid.Empty;
            }

            // Sent
            if (Directory.Exists(_sentFolderPath))
            {
                var sentFiles = Directory.GetFiles(_sentFolderPath, $"*{FiscalStatusFileExtension.SentZip}", SearchOption.TopDirectoryOnly);

                // Newer first
                var orderedSentFiles = sentFiles.OrderByDescending(f => f);
                // All names share one folder and begin with the UTC stamp, so sorting full paths
                // descending puts the newest zip first, and the newest zip holding the document
                // wins.
                foreach (var file in orderedSentFiles)
                {
                    using var archive = new ZipArchive(File.OpenRead(file), ZipArchiveMode.Read, leaveOpen: false);
                    // The entry name is matched as a case-insensitive substring against the
                    // hyphenated lower-case GUID form that file names use.
                    if (archive.Entries.Any(e => e.Name.IndexOf(documentIdentifier.ToString("D"), StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        // The request identifier is the GUID half of the zip's own name, not of
                        // the matching entry.
                        return _ExtractDateTimeAndGuidFromFileName(file).Item2;
                    }
                }
            }

            // Done
            var doneFolder = Path.Combine(_destinationFolderPath, "done");
            // Year folders are visited from the highest name down, but the JSON files inside one
            // folder are taken in whatever order Directory.GetFiles returns.
            if (Directory.Exists(doneFolder))
            {
                var yearFolders = Directory.GetDirectories(doneFolder, "*", SearchOption.TopDirectoryOnly);

                // Newer first
                var orderedYearFolders = yearFolders.OrderByDescending(d => Path.GetFileName(d));
                foreach (var yearFolder in orderedYearFolders)
                {
                    string[] doneFiles = Directory.GetFiles(yearFolder, $"*{FiscalStatusFileExtension.DoneJson}", SearchOption.TopDirectoryOnly);
                    foreach (var file in doneFiles)
                    {
                        var fileContent = File.ReadAllText(file);
                        var authorityFinalResponse = JsonConvert.DeserializeObject<AuthorityFinalResponse>(fileContent);
                        if (authorityFinalResponse != null && authorityFinalResponse.DocumentAnswers != null)
                        {
                            var documentAnswer = authorityFinalResponse.DocumentAnswers.FirstOrDefault(x => x.DocumentIdentifier == documentIdentifier && !IsDocumentDeleted(x.DocumentIdentifier));
                            if (documentAnswer != null)
                            {
                                return _ExtractDateTimeAndGuidFromFileName(file).Item2;
                            }
                        }
                    }
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Gets the status and date document identifiers from storage based on the given status.
        /// </summary>
        /// <param name="status">Wanted state</param>
        /// <returns>Dictionary with the document identifier as key and request identifier and date as value.</returns>
        public IDictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)> GetDocumentIdentifiers(AuthorityDocumentStatus status, DateTimeOffset? from = null, DateTimeOffset? to = null)
        {
            // Dictionary.Add throws ArgumentException if one document identifier arrives twice,
            // for example from both a queued file and a sent zip when both flags are set.
            var result = new Dictionary<Guid, (Guid? RequestIdentifier, DateTimeOffset Date)>();

            // Queued documents have no request yet, hence the null; their date is the stamp of the
            // .raw file.
            if (status.HasFlag(AuthorityDocumentStatus.Queued))
            {
                _FindQueuedDocuments(from, to)
                    .ToList()
                    .ForEach(s => result.Add(s.DocumentIdentifier, (null, s.Date)));
            }
            if (status.HasFlag(AuthorityDocumentStatus.Sent))
            {
                _FindSentDocuments(from, to)
                    .ToList()
                    .ForEach(kv => result.Add(kv.Key, (kv.Value.requestIdentifier, kv.Value.date)));
            }
            // Success and Error share one pass, because _FindDoneDocuments tests each answer's
            // HasError against the requested flags itself.
            if (status.HasFlag(AuthorityDocumentStatus.Success) || status.HasFlag(AuthorityDocumentStatus.Error))
            {
                _FindDoneDocuments(status, from, to)
                    .ToList()
                    .ForEach(kv => result.Add(kv.Key, (kv.Value.requestIdentifier, kv.Value.date)));
            }

            return result;
        }

        public DateTimeOffset? GetDocumentDate(Guid documentIdentifier, Guid? requestIdentifier)
        {
            return GetDocumentDate(documentIdentifier, requestIdentifier, false);
        }

        /// <summary>
        /// For a queued document the date is the stamp of its .raw file. For one found in a zip it
        /// is the stamp in the zip's name, which is when the request was accepted, not the stamp of
        /// the document's entry.
        /// </summary>
        protected override DateTimeOffset? GetDocumentDate(Guid documentIdentifier, Guid? requestIdentifier, bool onlySearchInQueued)
        {
            // With onlySearchInQueued true, _FindDocument looks only at queued .raw files and
            // returns two empty strings otherwise, so this then returns null.
            var foundDocument = _FindDocument(documentIdentifier, requestIdentifier, onlySearchInQueued);
            if (!string.IsNullOrWhiteSpace(foundDocument.Item2))
            {
                var fileToExtractDateTime = string.IsNullOrWhiteSpace(foundDocument.Item1) ? foundDocument.Item2 : foundDocument.Item1;
                return _ExtractDateTimeAndGuidFromFileName(fileToExtractDateTime).Item1;
            }
            return null;
        }

        /// <summary>
        /// A document counts as deleted when any file in the deleted folder tree ends in an
        /// underscore plus its identifier, whatever the extension; the marker's content is never
        /// read.
        /// </summary>
        public bool IsDocumentDeleted(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }
			
            // Needed because Directory.GetFiles in _FindFiles throws DirectoryNotFoundException on
            // a missing folder, and this folder only exists after the first DeleteDocument.
            if (!Directory.Exists(_deletedFolderPath))
			{
                return false;
			}

            return _FindFiles(documentIdentifier, _deletedFolderPath).Any();
        }

        public void DeleteDocument(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // Created before the lookup so the marker write below has its folder; it is created
            // even when the lookup then throws.
            Directory.CreateDirectory(_deletedFolderPath);

            // With no request identifier _FindDocument checks the queue, then every sent zip, then
            // every done JSON; a document already marked deleted whose only copy is in done is not
            // found there, so this throws.
            var findResult = _FindDocument(documentIdentifier, null, false);
            if (string.IsNullOrEmpty(findResult.Item2))
            {
                throw new InvalidOperationException($"Document with identifier '{documentIdentifier}' not found in any storage location.");
            }

            // We delete document files when the document is in queue, but nothing else.
            if (string.IsNullOrWhiteSpace(findResult.Item1))
            {
                // Document was found in the queue folder, so remove the queue file.
                try
                {
                    // Only the one .raw file found is removed; journal notes queued under the same
                    // identifier stay in the queue folder.
                    File.Delete(findResult.Item2);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Failed to delete queue file '{findResult.Item2}' for documentIdentifier '{documentIdentifier}'.");
                    throw;
                }
            }

            // The marker is empty because IsDocumentDeleted looks only at its name, which carries
            // the document identifier; the returned value is already a full path.
            var newFinalZipFile = _GetFileNameWithUniqueTimestamp(_deletedFolderPath, documentIdentifier, DateTimeOffset.UtcNow, FiscalStatusFileExtension.Delete);
            FileOperation.WriteAllTextWithoutBuffering(newFinalZipFile, string.Empty);

            // Upload to cloud API
            UploadFileToCloud(newFinalZipFile);
        }

        public void AddJournalEntry(Guid? documentIdentifier, Guid? requestIdentifier, string content)
        {
			if (string.IsNullOrWhiteSpace(content))
			{
				throw new ArgumentException("Journal entry content must not be null or whitespace.", nameof(content));
			}

            if ((documentIdentifier == null || documentIdentifier == Guid.Empty) && (requestIdentifier == null || requestIdentifier == Guid.Empty))
			{
				throw new ArgumentException("Both document and response identifiers must not be empty.", nameof(documentIdentifier));
			}

            string destinationFileFullPath;
            // Without a request identifier the note is kept in the queue next to the document.
            // With one, it goes into a journal folder for the current year. When requestIdentifier
            // is null or empty, documentIdentifier is non-null and non-empty because of the check above.
            if (requestIdentifier == null || requestIdentifier == Guid.Empty)
            {
                // The note is named after the document, so GetQueuedDocumentJournalContent finds
                // it, and SetAccepted later deletes it together with the .raw file.
                var destinationFileName = _GetFileNameWithUniqueTimestamp(_queueFolderPath, documentIdentifier.Value, DateTimeOffset.UtcNow, FiscalStatusFileExtension.Journal);
                destinationFileFullPath = destinationFileName;
            }
            else
            {
                var destinationDtNow = DateTimeOffset.UtcNow;
                // The folder year and the stamp come from the same UtcNow value, so a note always
                // sits in the folder of the year its name shows.
                var destinationFolderYearPath = Path.Combine(_destinationFolderPath, FiscalStatusFolderNames.JournalFolder(destinationDtNow.Year.ToString()));
                Directory.CreateDirectory(destinationFolderYearPath);
                // In this branch the file is named after the request identifier, so
                // documentIdentifier is not part of the stored name.
                var destinationFileName = _GetFileNameWithUniqueTimestamp(destinationFolderYearPath, requestIdentifier.Value, destinationDtNow, FiscalStatusFileExtension.Journal);
                destinationFileFullPath = destinationFileName;
            }
            FileOperation.WriteAllTextWithoutBuffering(destinationFileFullPath, content);
            // A note kept in the queue is uploaded as a queue-type note, any other as a journal
            // note.
            UploadFileToCloud(destinationFileFullPath, requestIdentifier == null || requestIdentifier == Guid.Empty);
        }

        public override IEnumerable<AuthorityJournalEntry> GetQueuedDocumentJournalContent(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // Only notes named after the document and still in the queue folder are found; notes
            // written with a request identifier, or removed with the document by SetAccepted, are
            // not.
            var journalFileNames = _FindFiles(documentIdentifier, _queueFolderPath, FiscalStatusFileExtension.Journal);
            var journalEntries = new List<AuthorityJournalEntry>();

            // The list is not sorted; JournalDate is parsed from the UTC stamp of each file name.
            foreach (var fileName in journalFileNames)
            {
                var journalDate = _ExtractDateTimeAndGuidFromFileName(fileName).Item1;
                var content = File.ReadAllText(fileName);

                journalEntries.Add(new AuthorityJournalEntry
                {
                    DocumentOrRequestIdentifier = documentIdentifier,
                    JournalDate = journalDate,
                    Content = content
                });
            }

            return journalEntries;
        }

        public int GetJournalEntryCountForQueuedDocument(Guid documentIdentifier)
        {
			if (documentIdentifier == Guid.Empty)
			{
				throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
			}

			// Counts the same set of files that GetQueuedDocumentJournalContent reads, without
			// reading their content.
			return _FindFiles(documentIdentifier, _queueFolderPath, FiscalStatusFileExtension.Journal).Count();
        }

        /// <summary>
        /// Both values are replaced together, null included; later calls to UploadFileToCloud use
        /// the new ones.
        /// </summary>
        public void UpdateCloudCredentials(string? cloudApiKey, string? cloudApiSecret)
        {
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;
        }

        /// <summary>
        /// The queue is emptied only after CreateAcceptedZip has written the zip, so its documents
        /// leave the queue only once they are stored in the sent folder.
        /// </summary>
        public void SetAccepted(Guid requestIdentifier, IEnumerable<Guid> documentIdentifiers, string? authorityResponseContent)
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

            string? zipFileName;
            // The stream is opened with CreateNew and FileShare.None; it is disposed before
            // UploadFileToCloud so File.Copy can open the finished zip.
            using (var accepted = OpenAcceptedStream(requestIdentifier, out zipFileName))
            {
                CreateAcceptedZip(accepted, requestIdentifier, documentIdentifiers, authorityResponseContent);

                // site-effects: remove documents from queue
                foreach (var documentIdentifier in documentIdentifiers)
                {
                    // Each identifier's queue files of every extension are deleted, journal notes
                    // included; an identifier with nothing queued deletes nothing, while
                    // Guid.Empty throws after the zip is already written.
                    _RemoveDocumentFromQueue(documentIdentifier);
                }
            }

            // Upload to cloud API
            UploadFileToCloud(zipFileName!);
        }

        /// <summary>
        /// Returns the first response, from the newest name down, that has at least one document
        /// answer; responses with no answers are passed over, and null comes back when none
        /// qualify.
        /// </summary>
        public AuthorityFinalResponse? GetLastFinalResponse()
        {
            // Done
            var doneFolder = Path.Combine(_destinationFolderPath, "done");
            if (Directory.Exists(doneFolder))
            {
                var yearFolders = Directory.GetDirectories(doneFolder, "*", SearchOption.TopDirectoryOnly);

                // Newer first
                var orderedYearFolders = yearFolders.OrderByDescending(d => d);
                // Here full paths are sorted, which gives the same order as the folder names
                // because all share one parent.
                foreach (var yearFolder in orderedYearFolders)
                {
                    // Sorting names descending puts the newest stamp first within a year folder.
                    var doneFiles = Directory.GetFiles(yearFolder, $"*{FiscalStatusFileExtension.DoneJson}", SearchOption.TopDirectoryOnly)
                        .OrderByDescending(x => x);

                    foreach (var doneFile in doneFiles)
                    {
                        if (!string.IsNullOrEmpty(doneFile))
                        {
                            var fileContent = File.ReadAllText(doneFile);
                            var authorityFinalResponse = JsonConvert.DeserializeObject<AuthorityFinalResponse>(fileContent);
                            if (authorityFinalResponse?.DocumentAnswers != null && authorityFinalResponse.DocumentAnswers.Any())
                            {
                                return authorityFinalResponse;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// When the cloud service is not initialized, only a warning is logged and nothing is
        /// uploaded, so the local file written by the caller stands. A missing key or secret only
        /// logs a warning. The null-forgiving arguments below then pass null values on to AddNewFile.
        /// </summary>
        internal void UploadFileToCloud(string filePath, bool journalDocumentIsInQueue = false)
        {
            if (_cloudServiceHelper.IsCloudServiceInitialized())
            {
                if (string.IsNullOrEmpty(_cloudApiKey) || string.IsNullOrEmpty(_cloudApiSecret))
                {
                    _logger?.LogWarning("Cloud API key or secret is not set. Cloud upload will not be performed now, but later.");
                }

                // When the licence key comes back empty nothing is uploaded and nothing is logged
                // beyond the credential warning above.
                var licenseKey = _licensingHelper.GetCloudArchiveLicense(_uniqueClientId, _fiscalClient.LicenseConsumerId, _fiscalClient.LicenseKey!);
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    // Only the last extension counts, and it is lower-cased before matching.
                    var extension = Path.GetExtension(filePath).ToLower();
                    // The cloud name keeps the full local file name, stamp and GUID included,
                    // between a prefix and an extra extension; only the sent zip gets V_ instead
                    // of U_.
                    var fileName = "U_" + Path.GetFileName(filePath) + ".";

                    switch (extension)
                    {
                        // A .raw file is a queued document, as AddDocumentToQueue writes it.
                        case ".raw":
                            fileName += FiscalStatusCloudFileExtension.Acqueue;
                            break;

                        case FiscalStatusFileExtension.SentZip:
                            fileName = $"V_{Path.GetFileName(filePath)}.{FiscalStatusCloudFileExtension.Acdata}";
                            break;

                        case FiscalStatusFileExtension.DoneJson:
                            fileName += FiscalStatusCloudFileExtension.Acdone;
                            break;

                        case FiscalStatusFileExtension.Delete:
                            fileName += FiscalStatusCloudFileExtension.Acdeleted;
                            break;

                        case FiscalStatusFileExtension.Journal:
                            // Both kinds of journal note share one extension, so only the flag
                            // tells them apart; AddJournalEntry sets it exactly when the note was
                            // written into the queue folder.
                            fileName += (journalDocumentIsInQueue ? FiscalStatusCloudFileExtension.Acqueue : FiscalStatusCloudFileExtension.Acjour);
                            break;

                        default:
                            // Thrown after the caller's local file is already written, so that
                            // file stays on disk when this fails.
                            throw new ArgumentException("File extension '" + extension + "' is not supported for cloud upload.");
                    }

                    var clientTempDir = _cloudServiceHelper.GetLocalClientTempUploadDirectory(_uniqueClientId);
                    var clientLocalFilePath = Path.Combine(clientTempDir, fileName);

                    // Overwrite is on, so uploading the same file name again replaces the earlier
                    // copy in the client's upload folder.
                    File.Copy(filePath, clientLocalFilePath, true);

                    _cloudServiceHelper.AddNewFile(_uniqueClientId, _cloudApiKey!, _cloudApiSecret!, licenseKey, clientLocalFilePath);
                }
            }
            else
            {
                _logger?.LogWarning("Cloud service is not initialized. Cloud upload cannot be performed.");
            }
        }

        #region Protected and Private methods

        /// <summary>
        /// The caller owns the returned stream and must dispose it; zipFileName carries the full
        /// path of the new, empty file.
        /// </summary>
        internal Stream OpenAcceptedStream(Guid requestIdentifier, out string? zipFileName)
        {
            // first ensure the folder is there where we save our .zip's
            Directory.CreateDirectory(_sentFolderPath);

            // avoiding somehow accepting the same dat twice: do not save if there is already another file for this request
            var existingFiles = _FindFiles(requestIdentifier, _sentFolderPath);
            // Any file with this request identifier in the sent folder, whatever its extension,
            // blocks a second acceptance; once SetFinished has moved the zip to done, this check
            // no longer sees it.
            if (existingFiles.Any())
            {
                throw new InvalidOperationException($"A zip file for response identifier '{requestIdentifier}' already exists in '{_sentFolderPath}'.");
            }

            // find file name for .zip and open stream for writing
            zipFileName = _GetFileNameWithUniqueTimestamp(_sentFolderPath, requestIdentifier, DateTimeOffset.UtcNow, FiscalStatusFileExtension.SentZip);
            // CreateNew throws IOException if the exact name has appeared since the stamp check,
            // so two writers cannot end up sharing one file.
            return new FileStream(zipFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
        }

        private void _RemoveDocumentFromQueue(Guid documentIdentifier)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // Matches every extension in the queue folder and its subfolders, so the document's
            // journal notes are removed along with its .raw file.
            var filesToDelete = _FindFiles(documentIdentifier, _queueFolderPath);

            // Remove disc queue entries
            foreach (var fileToDelete in filesToDelete)
            {
                // A failed delete is logged and rethrown at that file; files deleted before it
                // stay deleted.
                try
                {
                    File.Delete(fileToDelete);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Failed to delete file '{fileToDelete}' for documentIdentifier '{documentIdentifier}'.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs lazily: the folder is listed when enumeration starts, not at the call. Only .raw
        /// files count, so queued journal notes are ignored, and both bounds are inclusive against
        /// the UTC stamp.
        /// </summary>
        private IEnumerable<(Guid DocumentIdentifier, DateTimeOffset Date)> _FindQueuedDocuments(DateTimeOffset? from = null, DateTimeOffset? to = null)
        {
            var rawFiles = Directory.GetFiles(_queueFolderPath, "*.raw", SearchOption.TopDirectoryOnly);

            var fromValue = from ?? DateTimeOffset.MinValue;
            var toValue = to ?? DateTimeOffset.MaxValue;

            foreach (var file in rawFiles)
            {
                var (dt, docId) = _ExtractDateTimeAndGuidFromFileName(file);
                if (dt >= fromValue && dt <= toValue)
                {
                    yield return (docId, dt);
                }
            }
        }

        private IDictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)> _FindSentDocuments(DateTimeOffset? from = null, DateTimeOffset? to = null)
        {
            var result = new Dictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)>();
            if (!Directory.Exists(_sentFolderPath))
            {
                return result;
            }

            var fromValue = from ?? DateTimeOffset.MinValue;
            var toValue = to ?? DateTimeOffset.MaxValue;

            // The projection below is lazy; each name is parsed when enumerated, and a name not in
            // stamp_GUID form throws from _ExtractDateTimeAndGuidFromFileName.
            var sentFiles = Directory.GetFiles(_sentFolderPath, $"*{FiscalStatusFileExtension.SentZip}", SearchOption.TopDirectoryOnly);

            // Newer first
            var orderedSentFiles = sentFiles.OrderByDescending(f => f).Select(zipName => (ZipName: zipName, FileTiming: _ExtractDateTimeAndGuidFromFileName(zipName)));

            if (from != null || to != null)
            {
                // Picks the newest zip stamped before from, kept along with those inside the
                // range. With zips at 10:00, 11:00 and 12:00 and from at 11:30, 12:00 is in range,
                // 11:00 is the extra zip and 10:00 is dropped.
                var includeExtraZip = orderedSentFiles
                    .FirstOrDefault(x => x.FileTiming.Item1 < fromValue);

                // When no zip is older than from, the default tuple has a null name, so the extra
                // condition matches no real file.
                orderedSentFiles = orderedSentFiles
                    .Where(x => (x.FileTiming.Item1 >= fromValue && x.FileTiming.Item1 <= toValue)
                    || (x.Item1 == includeExtraZip.Item1 && x.FileTiming.Item1 == includeExtraZip.FileTiming.Item1 && x.FileTiming.Item2 == includeExtraZip.FileTiming.Item2 && x.FileTiming.Item1 <= toValue)
                    )
                    .ToList();
            }

            foreach (var sentFileInfo in orderedSentFiles)
            {
                using (var archive = new ZipArchive(File.OpenRead(sentFileInfo.Item1), ZipArchiveMode.Read, leaveOpen: false))
                {
                    // response.raw has to be filtered out before the names are parsed, because it
                    // has no stamp_GUID form and parsing would throw; the range and deleted checks
                    // then apply to each entry's own stamp and GUID.
                    var entries = archive.Entries
                        // the journal entries of a document's failed attempts travel with it: only the document counts
                        .Where(n => n.Name != "response.raw" && Path.GetExtension(n.Name) != FiscalStatusFileExtension.Journal)
                        .Select(x => (FileName: x.Name, FileTiming: _ExtractDateTimeAndGuidFromFileName(x.Name)))
                        .Where(x => x.FileTiming!.Item1 >= fromValue && x.FileTiming.Item1 <= toValue && !IsDocumentDeleted(x.FileTiming.Item2));

                    foreach (var entry in entries)
                    {
                        // The key is the document GUID from the entry name. The value pairs the
                        // request GUID from the zip name with the entry's stamp, and a document
                        // found in two zips makes Add throw.
                        result.Add(entry.FileTiming.Item2, (sentFileInfo.FileTiming.Item2, entry.FileTiming.Item1));
                    }
                }
            }

            return result;
        }

        private IDictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)> _FindDoneDocuments(AuthorityDocumentStatus status, DateTimeOffset? from = null, DateTimeOffset? to = null)
        {
            var result = new Dictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)>();

            var doneFolder = Path.Combine(_destinationFolderPath, "done");
            if (Directory.Exists(doneFolder))
            {
                var yearFolders = Directory.GetDirectories(doneFolder, "*", SearchOption.TopDirectoryOnly);
                // With a range, only four-digit folder names from the year before from up to the
                // year of to are kept, and any other folder is dropped; without a range every
                // folder, numeric or not, is scanned.
                if (from != null || to != null)
                {
                    yearFolders = yearFolders.Where(d =>
                    {
                        var folderName = Path.GetFileName(d);
                        if (folderName.Length == 4 && int.TryParse(folderName, out var folderYear))
                        {
                            if (from != null)
                            {
                                var fromYear = from.Value.Year - 1; // using one more year, to be safer on the edge
                                if (folderYear < fromYear)
                                    return false;
                            }
                            if (to != null)
                            {
                                if (folderYear > to.Value.Year)
                                    return false;
                            }
                            return true;
                        }
                        return false;
                    }).ToArray();
                }

                // Newer first
                yearFolders = yearFolders.OrderByDescending(d => d).ToArray();

                // Full paths share the done parent, so the descending sort above visits the
                // highest year first.
                foreach (var yearFolder in yearFolders)
                {
                    var fromValue = from ?? DateTimeOffset.MinValue;
                    var toValue = to ?? DateTimeOffset.MaxValue;

                    var doneFiles = Directory.GetFiles(yearFolder, $"*{FiscalStatusFileExtension.DoneJson}", SearchOption.TopDirectoryOnly)
                    .OrderByDescending(x => x)
                    .Select(jsonFileName => (JsonFileName: jsonFileName, FileTiming: _ExtractDateTimeAndGuidFromFileName(jsonFileName)))
                    .ToList();

                    if (from != null || to != null)
                    {
                        // The same extra-file rule as for sent zips, applied within each year
                        // folder: the newest JSON stamped before from is kept if its stamp is not
                        // after to, and a default tuple with a null name matches nothing.
                        var includeExtraJson = doneFiles
                            .FirstOrDefault(x => x.FileTiming.Item1 < fromValue);

                        doneFiles = doneFiles
                            .Where(x => (x.FileTiming.Item1 >= fromValue && x.FileTiming.Item1 <= toValue)
                            || (x.Item1 == includeExtraJson.Item1 && x.FileTiming.Item1 == includeExtraJson.FileTiming.Item1 && x.FileTiming.Item2 == includeExtraJson.FileTiming.Item2 && x.FileTiming.Item1 <= toValue)
                            )
                            .ToList();
                    }

                    foreach (var doneFileInfo in doneFiles)
                    {
                        var fileContent = File.ReadAllText(doneFileInfo.JsonFileName);
                        var authorityFinalResponse = JsonConvert.DeserializeObject<AuthorityFinalResponse>(fileContent);

                        if (authorityFinalResponse?.DocumentAnswers != null)
                        {
                            // The file filter only limits which files are read; each answer must
                            // also have its own EntityDateTime inside the range, so an extra file
                            // adds nothing outside it.
                            foreach (AuthorityDocumentAnswer answer in authorityFinalResponse.DocumentAnswers
                                .Where(a => a.EntityDateTime >= fromValue && a.EntityDateTime <= toValue))
                            {
                                // && binds tighter than ||, so this reads as Success requested
                                // with no error, or Error requested with an error.
                                if (status.HasFlag(AuthorityDocumentStatus.Success) && !answer.HasError
                                    || status.HasFlag(AuthorityDocumentStatus.Error) && answer.HasError)
                                {
                                    var documentDeleted = IsDocumentDeleted(answer.DocumentIdentifier);
                                    if (!documentDeleted)
                                    {
                                        // The date stored is the answer's EntityDateTime, not a
                                        // file stamp; the request identifier is the GUID in the
                                        // JSON's name, and a document answered in two files makes
                                        // Add throw.
                                        result.Add(answer.DocumentIdentifier, (doneFileInfo.FileTiming.Item2, answer.EntityDateTime));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the full path parentFolder/stamp_identifier.extension. Stamps are unique per
        /// folder tree and extension, not per identifier. Example: if a file stamped ...123 with
        /// the same extension exists and now ends in 123, the loop tries 124, finds it free and
        /// uses it.
        /// </summary>
        private string _GetFileNameWithUniqueTimestamp(string parentFolder, Guid identifier, DateTimeOffset now, string extension)
        {
            string timestampFileNamePart;
            DateTimeOffset tempNow = now;

            while (true)
            {
                // The clock time is written in now's own offset; callers pass UtcNow values, so
                // the stamp reads as UTC, matching how _ExtractDateTimeAndGuidFromFileName parses
                // it.
                timestampFileNamePart = $"{tempNow.ToString("yyyyMMddHHmmssfff")}";
                var matchFileNamePart = $"{timestampFileNamePart}_*{extension}";

                if (!Directory.GetFiles(parentFolder, matchFileNamePart, SearchOption.AllDirectories).Any())
                {
                    break;
                }

                // Each pass lists the whole folder tree again, once per millisecond step.
                tempNow = tempNow.AddMilliseconds(1);
            }

            // The D format gives the hyphenated lower-case GUID that _FindFiles and the zip entry
            // matches search for.
            timestampFileNamePart = $"{timestampFileNamePart}_{identifier:D}{extension}";
            return Path.Combine(parentFolder, timestampFileNamePart);
        }

        /// <summary>
        /// Returns the Name of the first entry whose name contains the GUID, or null when the zip
        /// or a match is missing.
        /// </summary>
        private string? _ReturnZipEntryIfExists(string zipFilePath, Guid documentIdentifier)
        {
            if (!File.Exists(zipFilePath))
            {
                return null;
            }

            using (var zip = new ZipArchive(File.OpenRead(zipFilePath), ZipArchiveMode.Read, leaveOpen: false))
            {
                // _ReadFileOrEntryContent later compares this Name with FullName; the two are
                // equal for entries at the archive root.
                var entry = zip.Entries.FirstOrDefault(e => e.Name.IndexOf(documentIdentifier.ToString("D"), StringComparison.OrdinalIgnoreCase) >= 0);
                return entry?.Name;
            }
        }

        /// <summary>
        /// Accepts either a done zip path or a done JSON path. The JSON decides whether the
        /// document was answered and is not deleted, and only then is the zip opened, so a document
        /// missing from the answers or marked deleted counts as absent.
        /// </summary>
        private string? _ReturnZipEntryIfExistsInJson(string zipOrJsonFilePath, Guid documentIdentifier)
        {
            var jsonFile = Path.ChangeExtension(zipOrJsonFilePath, FiscalStatusFileExtension.DoneJson);
            if (!File.Exists(jsonFile))
            {
                return null;
            }

            var fileContent = File.ReadAllText(jsonFile);
            var authorityFinalResponse = JsonConvert.DeserializeObject<AuthorityFinalResponse>(fileContent);
            if (authorityFinalResponse != null
                && authorityFinalResponse.DocumentAnswers != null
                && authorityFinalResponse.DocumentAnswers.Any(x => x.DocumentIdentifier == documentIdentifier && !IsDocumentDeleted(x.DocumentIdentifier)))
            {
                var zipFile = Path.ChangeExtension(zipOrJsonFilePath, FiscalStatusFileExtension.DoneZip);
                return _ReturnZipEntryIfExists(zipFile, documentIdentifier);
            }

            return null;
        }

        /// <summary>
        /// Returns the first Sent zip file path found for a request identifier, or null if none exist.
        /// </summary>
        /// <param name="requestIdentifier">Request identifier</param>
        /// <returns>Path to the sent zip file, or null if none exist</returns>
        private string? _GetSentZipFile(Guid requestIdentifier, bool throwIfNotFound)
        {
            if (requestIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Request identifier must not be empty.", nameof(requestIdentifier));
            }

            // The sent folder is not checked for existence, and Directory.GetFiles throws
            // DirectoryNotFoundException when it is missing.
            var files = _FindFiles(requestIdentifier, _sentFolderPath, FiscalStatusFileExtension.SentZip);
            if (throwIfNotFound && !files.Any())
            {
                throw new KeyNotFoundException($"No sent files found for request identifier '{requestIdentifier}' in '{_sentFolderPath}'.");
            }

            // More than one match throws even when throwIfNotFound is false, so at most one path
            // is ever returned.
            if (files.Count() > 1)
            {
                throw new InvalidOperationException($"Multiple accepted zip files found for request identifier '{requestIdentifier}' in '{_sentFolderPath}'.");
            }

            return files.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first done zip for the request, checking year folders from the highest name
        /// down, or null when done is missing or holds none.
        /// </summary>
        private string? _GetDoneZipFile(Guid requestIdentifier)
        {
            if (requestIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Response identifier must not be empty.", nameof(requestIdentifier));
            }

            var doneFolder = Path.Combine(_destinationFolderPath, "done");
            if (Directory.Exists(doneFolder))
            {
                // Get all year folders (most recent first)
                var yearFolders = Directory.GetDirectories(doneFolder, "*", SearchOption.TopDirectoryOnly)
                    .OrderByDescending(d => Path.GetFileName(d));

                foreach (var yearFolder in yearFolders)
                {
                    // Matched by the done zip extension only, so a JSON left without its zip does
                    // not count.
                    var files = _FindFiles(requestIdentifier, yearFolder, FiscalStatusFileExtension.DoneZip);
                    if (files.Any())
                    {
                        return files.First();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns (zip path, entry name) for a document in a sent or done zip, (empty, queue file
        /// path) for a queued one, and (empty, empty) when nothing matches.
        /// </summary>
        private (string, string) _FindDocument(Guid documentIdentifier, Guid? requestIdentifier, bool onlySearchInQueued)
        {
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("Document identifier must not be empty.", nameof(documentIdentifier));
            }

            // A request identifier narrows the first search to that request's sent zip and then
            // its done zip; if neither holds the document, the global search below still runs.
            if (!onlySearchInQueued && requestIdentifier.HasValue && requestIdentifier.Value != Guid.Empty)
            {
                // First: search only in the Sent folder for the provided request identifier (most efficient).
                var sentZipFile = _GetSentZipFile(requestIdentifier.Value, false);
                if (sentZipFile != null)
                {
                    var zipEntryInSent = _ReturnZipEntryIfExists(sentZipFile, documentIdentifier);
                    if (zipEntryInSent != null)
                    {
                        return (sentZipFile, zipEntryInSent);
                    }
                }

                // Next: search in the Done folder (already ordered by year descending).
                var doneZip = _GetDoneZipFile(requestIdentifier.Value);
                if (doneZip != null)
                {
                    var zipEntryInDone = _ReturnZipEntryIfExistsInJson(doneZip, documentIdentifier);
                    if (zipEntryInDone != null)
                    {
                        return (doneZip, zipEntryInDone);
                    }
                }
            }

            // Fallback- Generic search (globally): check queue first, then all Sent files, then all Done files.
            var queueFiles = _FindFiles(documentIdentifier, _queueFolderPath, ".raw");
            var queueFile = queueFiles.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(queueFile))
            {
                return (string.Empty, queueFile);
            }

            // Queue-only callers stop here without opening any zip.
            if (onlySearchInQueued)
            {
                return (string.Empty, string.Empty);
            }

            var sentFiles = Directory.Exists(_sentFolderPath)
                ? Directory.GetFiles(_sentFolderPath, $"*{FiscalStatusFileExtension.SentZip}", SearchOption.TopDirectoryOnly)
                : Array.Empty<string>();

            // Newer first
            var orderedSentFiles = sentFiles.OrderByDescending(f => f);
            // Newest first, so when a document sits in several sent zips the most recently
            // accepted one is returned.
            foreach (var sentFile in orderedSentFiles)
            {
                var zipEntry = _ReturnZipEntryIfExists(sentFile, documentIdentifier);
                if (!string.IsNullOrWhiteSpace(zipEntry))
                {
                    return (sentFile, zipEntry);
                }
            }

            // Unlike the sent zips, done JSON files within one year folder are not sorted here.
            if (Directory.Exists(_destinationFolderPath))
            {
                var doneFolder = Path.Combine(_destinationFolderPath, "done");
                if (Directory.Exists(doneFolder))
                {
                    var yearFolders = Directory.GetDirectories(doneFolder, "*", SearchOption.TopDirectoryOnly);

                    // Newer first
                    var orderedYearFolders = yearFolders.OrderByDescending(d => Path.GetFileName(d));

                    foreach (var yearFolder in orderedYearFolders)
                    {
                        var jsonFiles = Directory.GetFiles(yearFolder, $"*{FiscalStatusFileExtension.DoneJson}", SearchOption.TopDirectoryOnly);
                        foreach (var jsonFile in jsonFiles)
                        {
                            var zipEntry = _ReturnZipEntryIfExistsInJson(jsonFile, documentIdentifier);
                            if (!string.IsNullOrWhiteSpace(zipEntry))
                            {
                                // The zip path is rebuilt from the JSON path by extension, the
                                // same way _ReturnZipEntryIfExistsInJson derived the zip it
                                // opened.
                                var fileName = Path.ChangeExtension(jsonFile, FiscalStatusFileExtension.DoneZip);
                                return (fileName, zipEntry);
                            }
                        }
                    }
                }
            }

            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// With an empty zipFileName, fileName is a path read from disk; otherwise it is an entry
        /// name matched case-insensitively against FullName. A missing file gives null, but a zip
        /// without the entry throws KeyNotFoundException.
        /// </summary>
        private string? _ReadFileOrEntryContent(string fileName, string zipFileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(zipFileName))
            {
                if (!File.Exists(fileName))
                {
                    return null;
                }
                return File.ReadAllText(fileName);
            }

            if (!File.Exists(zipFileName))
            {
                return null;
            }

            using (var zip = new ZipArchive(File.OpenRead(zipFileName), ZipArchiveMode.Read, leaveOpen: false))
            {
                var entry = zip.Entries.FirstOrDefault(e => e.FullName.Equals(fileName, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    throw new KeyNotFoundException($"No entry found for file '{fileName}' in zip '{zipFileName}'.");
                }

                // StreamReader uses a byte order mark when one is present and UTF-8 otherwise.
                using (var reader = new StreamReader(entry.Open()))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Only the last extension is stripped, and the rest must split on underscores into exactly
        /// two parts, so an extra underscore fails the shape check; a second extension stays on the
        /// GUID part and fails the GUID parse.
        /// </summary>
        private (DateTimeOffset, Guid) _ExtractDateTimeAndGuidFromFileName(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            var deliveredFileName = Path.GetFileNameWithoutExtension(filePath);
            var fileParts = deliveredFileName.Split('_');
            if (fileParts.Length != 2)
            {
                throw new InvalidOperationException($"File name '{deliveredFileName}' does not match expected format.");
            }

            // TryParseExact needs exactly 17 digits here; a shorter or longer stamp fails and
            // throws InvalidCastException.
            var dateString = fileParts[0];
            // The format has no offset part and the provider is null, so the value is parsed as
            // UTC with the current culture, matching names written from UtcNow.
            if (!DateTimeOffset.TryParseExact(dateString, "yyyyMMddHHmmssfff", null, System.Globalization.DateTimeStyles.AssumeUniversal, out DateTimeOffset documentDateTimeUtc))
            {
                throw new InvalidCastException($"DateTime prefix '{dateString}' in file name '{deliveredFileName}' does not match expected format.");
            }

            var guidString = fileParts[1];
            // Guid.TryParse also accepts other GUID layouts, so a name need not use the hyphenated
            // form to parse.
            if (!Guid.TryParse(guidString, out Guid documentIdentifier))
            {
                throw new InvalidCastException($"GUID suffix '{guidString}' in file name '{deliveredFileName}' does not match expected format.");
            }

            return (documentDateTimeUtc, documentIdentifier);
        }

        /// <summary>
        /// Matches names ending in an underscore, the hyphenated GUID and the given extension, or
        /// any extension when none is given, in the folder and all its subfolders. The folder must
        /// exist, or Directory.GetFiles throws DirectoryNotFoundException.
        /// </summary>
        private IEnumerable<string> _FindFiles(Guid identifier, string folder, string? extension = null)
        {
            // The result is an array filled in one pass, so repeated Any and Count calls by
            // callers do not search the disk again.
            var extensionToUse = !string.IsNullOrEmpty(extension) ? extension : ".*";
            var fileNamePattern = $"*_{identifier:D}{extensionToUse}";
            return Directory.GetFiles(folder, fileNamePattern, SearchOption.AllDirectories);
        }

        #endregion
    }
}
