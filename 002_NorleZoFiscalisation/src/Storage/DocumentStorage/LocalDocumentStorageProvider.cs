/*
 * Persists fiscal documents and their fiscal responses for one client on the local disk, and
 * serves lookups, exports and cloud-archive uploads from that store. Storing a document writes it
 * and its response into the open period's indexed JSON storage, and copies them to the cloud
 * upload folder when cloud archiving is both enabled and licensed. Storing an end-of-day document
 * also packs the whole open period into a numbered zip and empties the open storage. Lookups ask
 * the open storage first and open the zips only when the caller gives a day range; the "last"
 * queries walk the open files newest-first and then the zips by descending zip number. Zip
 * numbers, closing numbers and closing dates are all parsed back out of zip file names, so every
 * reader depends on the naming pattern the closing step writes. The constructor converts older
 * on-disk layouts into the current one, so the other members can rely on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Diagnostics;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Licensing;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Storage.DocumentStorage
{
    /// <summary>
    /// All paths hang off &lt;base&gt;/&lt;clientId&gt;/documents. The "actual" subfolder holds the
    /// open period through _fileStorage, and the zips sit directly in the documents folder. Beside
    /// them, "created", "error", lastBookDateForDocumentType.json and LastProcessedUploadFile.txt
    /// hold the per-guid reservations, error dumps, book-date guard and upload progress.
    /// </summary>
    public class LocalDocumentStorageProvider : DocumentStorageProviderBase
    {
        #region private members

        /// <summary>
        /// Indexed JSON storage for the open period, rooted in the actual folder and registered for
        /// Document and FiscalResponse. The attribute names given to it are the ones the guid, id
        /// and fiscal-number lookups query. It is built once, from the base path in effect at
        /// construction.
        /// </summary>
        private JsonFileStorage _fileStorage;
        /// <summary>
        /// Root folder. Each path helper rebuilds its folder from this value on every call instead
        /// of caching it.
        /// </summary>
        private String _storageBasePath;
        /// <summary>
        /// Attribute key under which the store timestamp (yyyyMMddHHmmssfffff) travels with each
        /// stored object. The closing step uses it to name zip entries by the time the document was
        /// stored rather than the time of the closing.
        /// </summary>
        private const string FileDateTimeAttribute = "FileDateTime";

        #endregion

        #region CTOR

        /// <summary>
        /// The base path must be set before _GetActualPath is first used. _fileStorage must exist
        /// before the conversion runs, because the conversion re-adds old files through it.
        /// </summary>
        public LocalDocumentStorageProvider(ILogger logger, Guid clientId, String storageBasePath) :
            base(logger, clientId)
        {
            // An empty string is rejected the same way as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(storageBasePath))
            {
                throw new ArgumentNullException(nameof(storageBasePath));
            }

            _storageBasePath = storageBasePath;
            _fileStorage = new JsonFileStorage(_GetActualPath(), new List<Type>{typeof(Document),typeof(FiscalResponse)}, _logger,new[]{"DocumentGuid","DocumentId","FiscalResponse.FiscalisationDocumentNumber"}
            );
            _UpdateDocumentStoreToPath();
        }

        #endregion

        #region public members

        /// <summary>
        /// When false, StoreDocumentErrorInformation returns without writing or validating
        /// anything.
        /// </summary>
        public override bool StoreErrorDocumentsToDisk { get; set; }

        #endregion

        #region overrides
        /// <summary>
        /// Only changes the folders computed from now on; _fileStorage keeps the actual folder it
        /// was built with.
        /// </summary>
        internal string StorageBasePath
        {
            set { _storageBasePath = value; }
        }


        /// <summary>
        /// The name fragment "_{Guid}&lt;guid&gt;_" is closed by the underscore that follows the
        /// guid in a zip entry name, so only an entry for exactly this guid matches. The default
        /// daysBack of -1 limits the search to the open period; 0 adds today's zips, 1 also
        /// yesterday's, and so on.
        /// </summary>
        public override Document GetDocument(Guid documentGuid, Int32 daysBack = -1)
        {
            return _GetDocument<Document>("DocumentGuid", documentGuid.ToString(),
                "_{Guid}" + documentGuid.ToString() + "_", "document", daysBack);
        }

        /// <summary>
        /// The Id is the last name segment, followed by ".document.json" or ".response.json", so
        /// the fragment ends with a dot: "_{Id}42." does not match an entry whose Id is 420.
        /// </summary>
        public override Document GetDocument(String documentId, Int32 daysBack = -1)
        {
            return _GetDocument<Document>("DocumentId", documentId, "_{Id}" + documentId + ".", "document", daysBack);
        }


        /// <summary>
        /// Document numbers are not part of any file name, so this search deserializes entries and
        /// compares the DocumentNumber property as text.
        /// </summary>
        public override Document GetDocumentByDocumentNumber(String documentNumber, Int32 daysBack = -1)
        {
            return _GetDocumentByContentValue<Document>("DocumentNumber", documentNumber, "document",
                daysBack);
        }

        /// <summary>
        /// The fragment is bounded on both sides, so "_{FDocNr}7_" matches neither 17 nor 70.
        /// </summary>
        public override Document GetDocument(Int32 fiscalDocumentNr, Int32 daysBack = -1)
        {
            return _GetDocument<Document>("FiscalisationDocumentNumber", fiscalDocumentNr.ToString(),
                $"_{{FDocNr}}{fiscalDocumentNr}_", "document", daysBack);
        }

        /// <summary>
        /// With onlyActual true the answer comes from the open period alone. Right after a closing
        /// empties it, this returns null until the next document is stored; false falls back to the
        /// newest zip.
        /// </summary>
        public override Document GetLastDocument(Boolean onlyActual = true)
        {
            return _GetLastStoreElement<Document>(onlyActual);
        }

        /// <summary>
        /// Passes tryAutoSetIfNull, so the first query for a type with no recorded entry scans the
        /// stored documents and records what it finds.
        /// </summary>
        public override DateTimeOffset? GetLastBookDateForDocumentType(DocumentType documentType)
        {
            return _GetLastBookDateForDocumentType(documentType, true);
        }

        /// <summary>
        /// Without the signature requirement this is simply the newest stored response. With it,
        /// responses whose Signature is empty are skipped and the search continues backwards.
        /// </summary>
        public override FiscalResponse GetLastDocumentResponse(Boolean onlyActual = true, bool requiresFiscalResponseSignature = false)
        {
            return requiresFiscalResponseSignature ? 
                    _GetLastStoredResponseWithSignature(onlyActual) 
                    :
                    _GetLastStoreElement<FiscalResponse>(onlyActual);
        }

        /// <summary>
        /// Existence is decided by loading the full document, so a non-negative daysBack may open
        /// and read zips just to answer yes or no.
        /// </summary>
        public override Boolean DocumentExists(Guid documentGuid, Int32 daysBack = -1)
        {
            return GetDocument(documentGuid, daysBack) != null;
        }

        public override Boolean DocumentExists(String documentId, Int32 daysBack = -1)
        {
            return GetDocument(documentId, daysBack) != null;
        }

        public override FiscalResponse GetDocumentResponse(Guid documentGuid, Int32 daysBack = -1)
        {
            return _GetDocument<FiscalResponse>("DocumentGuid", documentGuid.ToString(),
                "_{Guid}" + documentGuid.ToString() + "_", "response", daysBack);
        }

        public override FiscalResponse GetDocumentResponse(String documentId, Int32 daysBack = -1)
        {
            return _GetDocument<FiscalResponse>("DocumentId", documentId, "_{Id}" + documentId + ".", "response",
                daysBack);
        }

        public override FiscalResponse GetDocumentResponse(Int32 fiscalDocumentNr, Int32 daysBack = -1)
        {
            return _GetDocument<FiscalResponse>("FiscalisationDocumentNumber", fiscalDocumentNr.ToString(),
                $"_{{FDocNr}}{fiscalDocumentNr}_", "response", daysBack);
        }

        /// <summary>
        /// Runs lazily: each zip is opened only when the caller's enumeration reaches it, in the
        /// ascending zip-number order _ClosingList returns.
        /// </summary>
        public override IEnumerable<StoredDocument> FetchStoredDocuments(DateTime fromDate, DateTime tillDate)
        {
            foreach (var f in _ClosingList(fromDate, tillDate))
            {
                var zip = ZipFileExtended.Open(f, _logger);
                // Entries written by a closing start with that zip's number followed by the store
                // timestamp, so sorting the names yields the documents in store order.
                var entries = zip.GetEntries().OrderBy(s => s).ToList();
                // The closing name given to each StoredDocument is the zip name without .zip, e.g.
                // "12_<date>_3".
                var closing = Path.GetFileNameWithoutExtension(f);
                foreach (var document in entries.Where(w => w.EndsWith("document.json")))
                {
                    // A document's response entry shares its name up to the type suffix. Documents
                    // without one are returned with a null response.
                    var response = document.Replace("document.json", "response.json");
                    if (entries.Contains(response))
                    {
                        yield return new StoredDocument(closing, zip.GetJsonEntry<Document>(document),
                            zip.GetJsonEntry<FiscalResponse>(response));
                    }
                    else
                    {
                        yield return new StoredDocument(closing, zip.GetJsonEntry<Document>(document), null);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the zips whose file-name date lies in the range; the zips themselves are not
        /// opened.
        /// </summary>
        public override int FetchStoredDocumentClosingCount(DateTime fromDate, DateTime tillDate)
        {
            return _ClosingList(fromDate, tillDate).Count();
        }

        /// <summary>
        /// Zips of every date are handed over and the date filter is left to GetDep131Protocol. The
        /// documents of the still-open period are added separately because they are in no zip yet.
        /// </summary>
        public override void ExportDep131(FiscalClient fiscalClient, DateTime fromDate, DateTime tillDate, Stream outputStream)
        {
            var files = Directory.GetFiles(_GetDocumentPath(), "*.zip").ToList();
            var stillToProcessDocuments = new List<StoredDocument>();
            // Open-period files are read straight from disk here, not through _fileStorage. Their
            // closing name is empty because they belong to no closing yet.
            foreach (var f in Directory.GetFiles(_GetActualPath(), "*.document.json"))
            {
                var response = f.Replace("document.json", "response.json");
                if (File.Exists(response))
                {
                    stillToProcessDocuments.Add(new StoredDocument(string.Empty,
                        JsonConvert.DeserializeObject<Document>(File.ReadAllText(f)),
                        JsonConvert.DeserializeObject<FiscalResponse>(File.ReadAllText(response))));
                }
                else
                {
                    stillToProcessDocuments.Add(new StoredDocument(string.Empty,
                        JsonConvert.DeserializeObject<Document>(File.ReadAllText(f)), null));
                }
            }

            // ProcessDocumentZipFile is passed as the reader for each zip, returning its documents
            // and the fiscal client stored in it.
            TrustedFiscalModuleAustria.GetDep131Protocol(
                files,
                fiscalClient,
                stillToProcessDocuments,
                fromDate,
                tillDate,
                filename => { return ProcessDocumentZipFile(filename, _logger); },
                outputStream
            );
        }

        /// <summary>
        /// The flag is checked first, so with storing disabled even a null argument passes
        /// silently.
        /// </summary>
        public override void StoreDocumentErrorInformation(DocumentErrorInformation errorInformation)
        {
            if (!StoreErrorDocumentsToDisk)
            {
                return;
            }

            if (errorInformation == null)
            {
                throw new ArgumentNullException(nameof(errorInformation));
            }
            var wurzelPath = _GetErrorDocumentPath();
            if (!Directory.Exists(wurzelPath))
            {
                Directory.CreateDirectory(wurzelPath);
            }

            // Names combine local time down to five fractional second digits with the document
            // guid, e.g. Error_<timestamp>_<guid>.documentError, so several failures of one
            // document are kept side by side.
            var documentFileName = Path.Combine(wurzelPath,
                $"Error_{DateTime.Now.ToString("yyyyMMddHHmmssfffff")}_{errorInformation.Document.DocumentGuid}.documentError");

            FileOperation.WriteAllTextWithoutBuffering(documentFileName, JsonConvert.SerializeObject(errorInformation));
        }

        /// <summary>
        /// store document, fiscal response and also fill performancelogger with detail information
        /// </summary>
        public override void StoreDocumentDocumentStore(IFiscalModulImplementation fiscalModule, FiscalClient client,
            Document document, FiscalResponse response, String cloudApiKey, String cloudApiSecret)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Each SetPerformanceCount call below marks the end of a stage (zip number, fiscal
            // client, json entries, closing) on this counter, and the trace is written only after
            // the last stage.
            var storagePerfCounter = FiscalModulePerformanceInfo.GetClientPerformanceCounter(client.UniqueClientId, "StoreDocument.DocumentStore");
            NorleZo.Common.Diagnostics.PerformanceCounter.StartPerformanceCounter(storagePerfCounter,
                document.DocumentGuid.ToString());
            // The documents folder must exist before the zip number is computed and before a
            // closing writes its zip into it.
            var documentPath = _GetDocumentPath();
            if (!Directory.Exists(documentPath))
            {
                Directory.CreateDirectory(documentPath);
            }

            try
            {
                // The number the next end-of-day zip will get: the highest existing zip number
                // plus one. Every document stored until that closing shares it; e.g. with zips 1
                // to 3 on disk, all new documents use 4, and the closing below reuses the same
                // value for the zip name and its entry prefixes.
                var nextUniqueZipNumber = _GetNextDocumentZipNumber();

                var accessLicenses = ClientLicensing.GetClientLicenseAccessLicenses(client.UniqueClientId, client.LicenseConsumerId, client.LicenseKey);
                // Only a license string starting with CloudArchive enables uploads. accessLicense
                // stays null when there is none or when the lookup returns null.
                var accessLicense = accessLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

                NorleZo.Common.Diagnostics.PerformanceCounter.SetPerformanceCount(storagePerfCounter, "GetZipNumber");
                // One fiscal-client snapshot per zip number: the first document of a period writes
                // it, and later ones find it and skip both the write and its upload.
                var clientFilename = Path.Combine(_GetActualPath(),
                    $"{nextUniqueZipNumber}_fiscalclient.json");
                if (!File.Exists(clientFilename))
                {
                    FileOperation.WriteAllTextWithoutBuffering(clientFilename, JsonConvert.SerializeObject(client));
                    // Both the license and the module's CloudArchive switch are required;
                    // _UploadToCloud checks the switch once more itself.
                    if (!string.IsNullOrEmpty(accessLicense) && fiscalModule.CloudArchive)
                    {
                        _UploadToCloud(fiscalModule,
                            client,
                            client.UniqueClientId,
                            "fiscal",
                            nextUniqueZipNumber,
                            "fiscalclient.json",                            
                            client,
                            accessLicense,
                            cloudApiKey,
                            cloudApiSecret);
                    }
                }
                NorleZo.Common.Diagnostics.PerformanceCounter.SetPerformanceCount(storagePerfCounter, "fiscalClient");

                String storagePrefix;
                String docFileName;
                String respFileName;
                Dictionary<String, String> additionalAttributes = new Dictionary<String, String>();
                // One timestamp feeds both the cloud file names and the FileDateTime attribute, so
                // the uploaded copy and the later zip entry carry the same time.
                var fileDateTime = DateTime.Now.ToString("yyyyMMddHHmmssfffff");
                // Doubled braces produce literal markers, e.g.
                // "{date}<timestamp>_{Guid}<guid>_{FDocNr}15_{Id}A7"; a missing response leaves
                // the FDocNr segment empty. These names are used only for the cloud copies, while
                // the local file name is chosen by _fileStorage.
                storagePrefix = $"{{date}}{fileDateTime}_{{Guid}}{document.DocumentGuid}_{{FDocNr}}{response?.FiscalisationDocumentNumber}_{{Id}}{document.DocumentId}";
                docFileName = storagePrefix + ".document.json";
                respFileName = storagePrefix + ".response.json";
                additionalAttributes.Add(FileDateTimeAttribute, fileDateTime);
                // AddObjects calls back for each written entry with its entry type, a file number
                // the callback ignores, and the content; the callback performs the per-entry cloud
                // uploads.
                _fileStorage.AddObjects(document,
                    (fileEntryType, fileNumber, content) =>
                    {
                        // Without a CloudArchive license nothing is uploaded. A null content, such
                        // as a missing response, is skipped before the type mapping, so it cannot
                        // reach the NotSupportedException.
                        if (string.IsNullOrEmpty(accessLicense))
                            return;
                        // cloud backup currently only for document and response
                        if (content == null)
                        {
                            return;
                        }

                        // Entry types are compared upper-cased, so any casing of document or
                        // response maps to the doctrans or docresp cloud type; any other type
                        // throws.
                        var fileType = fileEntryType.ToUpper() switch
                        {
                            "DOCUMENT" => "doctrans",
                            "RESPONSE" => "docresp",
                            _ => throw new NotSupportedException($"File entry type '{fileEntryType}' not supported.")
                        };
                        var fileEntryCloudFileName = fileEntryType.ToUpper() switch
                        {
                            "DOCUMENT" => docFileName,
                            "RESPONSE" => respFileName,
                            _ => throw new NotSupportedException($"File entry type '{fileEntryType}' not supported.")
                        };
                        if (fiscalModule.CloudArchive)
                        {
                            _UploadToCloud(fiscalModule, client,
                                client.UniqueClientId,
                                fileType, nextUniqueZipNumber,
                                fileEntryCloudFileName,
                                content,
                                accessLicense,
                                cloudApiKey,
                                cloudApiSecret);
                        }
                    },
                    additionalAttributes,
                    response
                );

                // Only countries that demand ascending book dates record them. In both modes the
                // record is keyed by the document's own type, and storing an earlier book date
                // than the recorded one throws.
                if (fiscalModule.CountryProperties.DokumentBookDateMustBeAscending == DokumentBookDateMustBeAscendingType.PerDocumentType
                    ||
                    fiscalModule.CountryProperties.DokumentBookDateMustBeAscending == DokumentBookDateMustBeAscendingType.AllDocuments
                )
                {
                    _StoreLastBookDateForDocumentType(document.DocumentType, document.BookDate);
                }

                if (accessLicenses != null)
                {
                    // An exact DocumentTrigger license uploads the whole bundle of document,
                    // response and client under the doctrigger type, which _GetCloudFileName gives
                    // the X prefix. The cloud name is built from the DocumentId.
                    if (accessLicenses.FirstOrDefault(w => w == "DocumentTrigger") != null)
                    {
                        var storedDocument = new StoredDocumentFull(document, response, client, null);
                        _UploadToCloud(fiscalModule,
                            client,
                            client.UniqueClientId,
                            "doctrigger",
                            nextUniqueZipNumber,
                            document.DocumentId,
                            storedDocument,
                            accessLicense,
                            cloudApiKey,
                            cloudApiSecret);
                    }
                }


                NorleZo.Common.Diagnostics.PerformanceCounter.SetPerformanceCount(storagePerfCounter, "addJsonEntries");

                // A closing freezes the open period: the fiscal-client snapshot is added to the
                // zip, every open object is written into a new numbered zip, and the open storage
                // is emptied.
                if (document.DocumentType == DocumentType.EndOfDay)
                {
                    var additionalJsonEntries = new Dictionary<String, String>();
                    // Takes the first fiscalclient.json found in the open folder; when there is
                    // none, the zip is built without it.
                    var fiscalClientFilename =
                        new DirectoryInfo(_GetActualPath()).EnumerateFiles("*fiscalclient.json")
                            .Select(s => s.Name).FirstOrDefault();
                    if (!String.IsNullOrEmpty(fiscalClientFilename))
                    {
                        additionalJsonEntries.Add(fiscalClientFilename, File.ReadAllText(Path.Combine(_GetActualPath(), fiscalClientFilename)));
                    }
                    // The zip lands directly in the documents folder as
                    // {zipNumber}_{yyyyMMdd}_{closingNumber}.zip, dated with the local date of the
                    // closing.
                    var zipFilename = Path.Combine(documentPath, _GetNextEndOfDayFilename() + ".zip");

                    // Names each entry from the attributes stored with its object, e.g.
                    // "4_{date}<timestamp>_{Guid}<guid>_{FDocNr}15_{Id}A7.document.json". The
                    // lookups and ProcessDocumentZipFile search for these markers.
                    _fileStorage.CreateZip(zipFilename, additionalJsonEntries, (attributes, objectType) =>
                    {
                        // An object without a fiscal number gets an empty FDocNr segment, and one
                        // without a stored timestamp falls back to the time of the closing.
                        // DocumentGuid and DocumentId are indexed without a check and must be
                        // present.
                        var fiscalisationDocumentNumber = "";
                        if (attributes.ContainsKey("FiscalisationDocumentNumber"))
                            fiscalisationDocumentNumber = attributes["FiscalisationDocumentNumber"];

                        var dateTime = DateTime.Now.ToString("yyyyMMddHHmmssfffff", CultureInfo.InvariantCulture);
                        if (attributes.ContainsKey(FileDateTimeAttribute))
                            dateTime = attributes[FileDateTimeAttribute];
                        return $"{nextUniqueZipNumber}_{{date}}{dateTime}_{{Guid}}{attributes["DocumentGuid"]}_{{FDocNr}}{fiscalisationDocumentNumber}_{{Id}}{attributes["DocumentId"]}.{objectType}.json";
                    });
                    // Runs only after CreateZip has returned, so the open objects are removed once
                    // they are in the zip. GetLastDocument with onlyActual then returns null until
                    // the next store.
                    _fileStorage.EraseObjects();
                    
                    // The closing upload also writes a cleanup marker. The full bundle is passed
                    // along only with a ClosingTrigger license; otherwise no trigger file is sent.
                    if (!string.IsNullOrEmpty(accessLicense))
                    {
                        StoredDocumentFull storedDocument = null;
                        if (accessLicenses != null)
                        {
                            if (accessLicenses.FirstOrDefault(w => w == "ClosingTrigger") != null)
                            {
                                storedDocument = new StoredDocumentFull(document, response, client, null);
                            }
                        }
                        _UploadDocumentEndOfDayFile(fiscalModule, client, zipFilename, accessLicense, true, cloudApiKey, cloudApiSecret, storedDocument);
                    }
                }

                NorleZo.Common.Diagnostics.PerformanceCounter.SetPerformanceCount(storagePerfCounter, "closing");
                fiscalModule.WritePerformanceTrace(storagePerfCounter);
                NorleZo.Common.Diagnostics.PerformanceCounter.ClearPerformanceCounter(storagePerfCounter, false);
            }
            catch (Exception ex)
            {
                // The exception is printed to the console and rethrown with its original stack.
                // Stages already done, such as files written or uploaded, are not undone.
                Console.WriteLine(ex);
                throw;
            }
         }
        

        public override Document GetLastClosingDocument()
        {
            // Looks only at the zip with the highest number and returns its newest document only
            // if that is an end-of-day. The closing's own end-of-day document carries the latest
            // timestamp in its zip, so it sorts last.
            var docPath = _GetDocumentPath();
            if (!Directory.Exists(docPath))
            {
                return null;
            }

            var zips = Directory.GetFiles(_GetDocumentPath(), "*.zip");
            // Zips are ranked by the number LeftUntil cuts from the front of their names;
            // Convert.ToInt32 throws if that text is not numeric.
            var lastDocumentZip = zips.OrderByDescending(s => System.Convert.ToInt32(Path.GetFileName(s).LeftUntil("_"))).FirstOrDefault();
            if (string.IsNullOrEmpty(lastDocumentZip))
            {
                return null;
            }

            var currentZipFile = ZipFileExtended.Open(lastDocumentZip, _logger);

            var lastDocumentFullName = currentZipFile.GetEntries().Where(w => w.EndsWith("document.json"))
                .OrderByDescending(s => s).
                FirstOrDefault();

            if (string.IsNullOrEmpty(lastDocumentFullName))
            {
                return null;
            }

            var lastDocument = currentZipFile.GetJsonEntry<Document>(lastDocumentFullName);
            // A null or non-end-of-day newest entry yields null rather than a search of older
            // zips.
            if (lastDocument == null || lastDocument.DocumentType != DocumentType.EndOfDay)
            {
                return null;
            }

            return lastDocument;
        }

        public override DateTimeOffset? GetLastClosingDateTime()
        {
            var lastClosing = GetLastClosingDocument();
            return lastClosing?.BookDate;
        }

        public override (DateTimeOffset?, bool) GetLastNullReceiptOrFirstReceiptDateTime()
        {
            // A null receipt wins when one exists. The bool tells the caller which kind of date it
            // got: true for a null receipt, false for the first receipt, whose date may itself be
            // null.
            var nullDocumentTime = _GetLastNullReceiptDocumentDateTime();
            if (nullDocumentTime != null)
            {
                return (nullDocumentTime, true);
            }

            return (_GetFirstReceiptDocumentDateTime(), false);
        }

        public override List<Document> GetActualDocuments()
        {
            // Returns an empty list instead of null when the open storage has nothing.
            return _fileStorage.GetObjects<Document>()?.ToList()??new List<Document>();
        }

        public override string GetNextEndOfDayNumber()
        {
            // Returns the whole base name {zipNumber}_{yyyyMMdd}_{closingNumber} without .zip,
            // e.g. "9_<date>_3", not just the closing number.
            return _GetNextEndOfDayFilename();
        }

        public override Dictionary<Guid, FiscalResponse> GetCreatedDocuments()
        {
            // Created-document reservations are files named <guid>.resonse in documents/created.
            // Their .type side files end in .type and are not matched by this pattern.
            var createdDocumentPath = _GetCreatedDocumentPath();
            var createdDocuments = new Dictionary<Guid, FiscalResponse>();
            foreach (var f in Directory.GetFiles(createdDocumentPath, "*.resonse"))
            {
                // Guid.Parse throws on any matching file whose base name is not a guid. A
                // reservation that was never updated is empty and maps to a null response.
                var guid = Guid.Parse(Path.GetFileNameWithoutExtension(f));
                createdDocuments.Add(guid, _GetResponseFromFile(f));
            }

            return createdDocuments;
        }

        public override bool StoreCreatedDocument(Guid documentGuid, out FiscalResponse response)
        {
            // Works as a once-only reservation per guid: the first call writes an empty marker and
            // returns true. Later calls return false and hand back the stored response, which is
            // null while the marker is still empty or unreadable.
            var documentPath = _GetCreatedDocumentFilePath(documentGuid);
            response = null;
            if (File.Exists(documentPath))
            {
                response = _GetResponseFromFile(documentPath);
                return false;
            }

            FileOperation.WriteAllTextWithoutBuffering(documentPath, "");
            return true;
        }

        public override void StoreCreatedDocumentType(Guid documentGuid, DocumentType documentType)
        {
            // Stores the enum name, e.g. "Receipt", in <guid>.resonse.type beside the reservation.
            FileOperation.WriteAllTextWithoutBuffering(_GetCreatedDocumentTypeFilePath(documentGuid), documentType.ToString());
        }

        public override DocumentType? GetCreatedDocumentType(Guid documentGuid)
        {
            var documentPath = _GetCreatedDocumentTypeFilePath(documentGuid);
            if (!File.Exists(documentPath))
            {
                return null;
            }

            // Unknown or unreadable content gives null; Enum.TryParse also accepts a numeric
            // value.
            if (!Enum.TryParse<DocumentType>(File.ReadAllText(documentPath), out var type))
            {
                return null;
            }

            return type;
        }

        private string _GetCreatedDocumentTypeFilePath(Guid documentGuid)
        {
            return _GetCreatedDocumentFilePath(documentGuid) + ".type";
        }

        public override void UpdateCreatedDocument(Guid documentGuid, FiscalResponse fiscalResponse)
        {
            var documentPath = _GetCreatedDocumentFilePath(documentGuid);
            // Only an existing reservation can be updated, so StoreCreatedDocument must have run
            // for this guid first. The response JSON then replaces the marker's content.
            if (!File.Exists(documentPath))
            {
                throw new InvalidOperationException("file deleted");
            }

            FileOperation.WriteAllTextWithoutBuffering(documentPath, JsonConvert.SerializeObject(fiscalResponse));
        }

        public override void RemoveCreatedDocument(Guid documentGuid)
        {
            // Each file is deleted only if it is present, so removing an unknown guid does
            // nothing.
            var docTypePath = _GetCreatedDocumentTypeFilePath(documentGuid);
            if (File.Exists(docTypePath))
            {
                File.Delete(docTypePath);
            }

            var documentPath = _GetCreatedDocumentFilePath(documentGuid);
            if (File.Exists(documentPath))
            {
                File.Delete(documentPath);
            }
        }

        public override DateTime? GetNextClosingDate(DateTime fromDate)
        {
            // Finds the earliest zip date strictly after fromDate's day, comparing only dates
            // taken from zip names; zips dated on fromDate's own day are skipped.
            var dateTime = Directory.GetFiles(_GetDocumentPath(), "*.zip").Select(f => _GetClosingDate(Path.GetFileName(f)))
                .Where(w => w > fromDate.Date).OrderBy(w => w).FirstOrDefault();
            return dateTime;
        }

        #endregion

        #region public sub methods

        public void UploadDocumentEndOfDayFile(IFiscalModulImplementation fiscalModule, FiscalClient client,
            String eodFileName, String cloudApiKey, String cloudApiSecret)
        {
            // Unlike the closing path, a missing CloudArchive license is an error here, and the
            // upload sends neither a cleanup marker nor a trigger.
            var accessLicenses = ClientLicensing.GetClientLicenseAccessLicenses(client.UniqueClientId, client.LicenseConsumerId, client.LicenseKey);
            var accessLicense = accessLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

            if (String.IsNullOrEmpty(accessLicense))
            {
                throw new System.Security.SecurityException("Client has not the right to store data in cloud (Check configuration and/or updateClient)!");
            }

            // eodFileName is a file name inside the documents folder, not a full path.
            _UploadDocumentEndOfDayFile(fiscalModule, client, Path.Combine(_GetDocumentPath(), eodFileName), accessLicense, false, cloudApiKey, cloudApiSecret, null);
        }

        public List<String> GetAllEodDocumentNames()
        {
            // Returns full paths of every zip, including any not yet renamed to the numbered
            // pattern.
            return Directory.GetFiles(_GetDocumentPath(), "*.zip").ToList();
        }

        #endregion

        #region Helper methods

        private DateTime _GetClosingDate(string documentZipFile)
        {
            // Takes the text between the first two underscores, so "12_<yyyyMMdd>_3.zip" yields
            // that day. A name without two underscores leaves the group empty and ParseExact
            // throws, which aborts any caller scanning the zip names.
            var re = new Regex(@"_(?<blobDate>[^_]*)_");
            var formatedDate = re.Match(documentZipFile);
            var result = DateTime.ParseExact(formatedDate.Groups["blobDate"].Value, "yyyyMMdd",
                CultureInfo.InvariantCulture);
            return result;
        }

        private string _GetDocumentPath()
        {
            // Only builds the path; unlike the actual and created helpers, it does not create the
            // folder.
            return Path.Combine(_storageBasePath, ClientId.ToString(), "documents");
        }

        private String _GetCreatedDocumentPath()
        {
            var path = Path.Combine(_GetDocumentPath(), "created");
            // Creates the folder on every call; CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(path);
            return path;
        }

        private String _GetCreatedDocumentFilePath(Guid documentGuid)
        {
            return Path.Combine(_GetCreatedDocumentPath(), documentGuid + ".resonse");
        }

        private FiscalResponse _GetResponseFromFile(String filePath)
        {
            var data = File.ReadAllText(filePath);

            // An empty file, as a fresh reservation marker is, gives null without parsing. Bad
            // JSON is logged and also gives null, while read errors propagate.
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    return JsonConvert.DeserializeObject<FiscalResponse>(data);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error while deserializing FiscalResponse for CreatedDocument: ");
                }
            }

            return null;
        }

        private String _GetActualPath()
        {
            // Creates the folder if it is missing, so even read-only queries leave an empty actual
            // folder behind.
            var actualPath = Path.Combine(_GetDocumentPath(), "actual");
            if (!Directory.Exists(actualPath))
            {
                Directory.CreateDirectory(actualPath);
            }

            return actualPath;
        }

        private TResponse _GetDocument<TResponse>(string attribute, string attributeValue, string regexMatch, string documentType,
            int daysBack)
            where TResponse : class
        {
            // The open period is asked first, through its index. The zip search runs only when
            // that misses and the caller gave a day range.
            if (_fileStorage.ObjectExists<TResponse>(attribute, attributeValue))
            {
                return _fileStorage.GetObject<TResponse>(attribute, attributeValue);
            }

            if (daysBack >= 0)
            {
                return _GetDocumentFromStorage<TResponse>(regexMatch, documentType, daysBack);
            }

            return null;
        }

        private TResponse _GetDocumentByContentValue<TResponse>(string attribute, string attributeValue, string documentType,
                           int daysBack)
            where TResponse : class
        {
            // Searches the open period by property value rather than by index, then the zips when
            // daysBack is non-negative.
            if (_fileStorage._TryFindAndReadObjectWithValue<TResponse>(attribute, attributeValue, out var returnObj))
            {
                return returnObj;
            }

            if (daysBack >= 0)
            {
                return _GetDocumentFromStorageByAttributeValue<TResponse>(attribute, attributeValue, documentType, daysBack);
            }

            return null;
        }

        private TResponse _GetDocumentFromStorage<TResponse>(string regexMatch, string documentType, int daysBack) where TResponse : class
        {
            // Name search; the attribute pair is unused on this path.
            return _GetDocumentFromStorage<TResponse>(true, regexMatch, String.Empty, String.Empty, documentType, daysBack);
        }

        private TResponse _GetDocumentFromStorageByAttributeValue<TResponse>(string attribute, string attributeValue, string documentType, int daysBack) where TResponse : class
        {
            // Content search; the regex fragment is unused on this path.
            return _GetDocumentFromStorage<TResponse>(false, string.Empty, attribute, attributeValue, documentType, daysBack);
        }

        private TResponse _GetDocumentFromStorage<TResponse>(bool useRegex, string regexMatch, string attribute, string attributeValue, string documentType, int daysBack)
            where TResponse : class
        {
            // The age in days of the oldest archive date caps the days scanned, so a huge daysBack
            // never loops past what could exist.
            var oldestClosingDate = Directory.GetFiles(_GetDocumentPath(), "*.zip").Select(f => _GetClosingDate(Path.GetFileName(f)))
                .DefaultIfEmpty(DateTime.Now.Date).Min();
            var directoryDocuments = (DateTime.Now.Date - oldestClosingDate).Days;  //to prevent endless loop
            // daysLoop 0 is today; e.g. daysBack 2 checks today and the two preceding days. With
            // no zips at all only today is checked, because the oldest date then defaults to
            // today.
            for (int daysLoop = 0; daysLoop <= Math.Min(daysBack, directoryDocuments); daysLoop++)
            {
                // The pattern matches zips with the day right after an underscore. Zips of one day
                // are opened in the order Directory.GetFiles returns them, and the first hit ends
                // the whole search.
                foreach (var storageFileName in Directory.GetFiles(_GetDocumentPath(), "*_" + DateTime.Now.Date.AddDays(-daysLoop).ToString("yyyyMMdd") + "*.zip"))
                {
                    TResponse result;
                    if (useRegex)
                    {
                        result = _GetDocumentFromStorageFile<TResponse>(storageFileName, regexMatch, documentType);
                    }
                    else
                    {
                        result = _GetDocumentFromStorageFileByAttributeValue<TResponse>(storageFileName, attribute, attributeValue, documentType);
                    }

                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        private TResponse _GetDocumentFromStorageFile<TResponse>(string storagePath, string regexMatch, string documentType)
            where TResponse : class
        {
            if (File.Exists(storagePath))
            {
                // Entries are filtered by the type suffix first, so a response search never
                // returns a document entry and vice versa.
                var zip = ZipFileExtended.Open(storagePath, _logger);
                var fileList = zip.GetEntries();
                // The regex argument is a literal name fragment such as "_{Id}42.". It is escaped,
                // so its braces and the dot match only themselves.
                var jsonFile =
                    fileList.Where(w => w.EndsWith("." + documentType + ".json")).FirstOrDefault(f => Regex.IsMatch(f, Regex.Escape(regexMatch)));
                if (!string.IsNullOrEmpty(jsonFile))
                {
                    return zip.GetJsonEntry<TResponse>(jsonFile);
                }
            }

            return null;
        }

        private TResponse _GetDocumentFromStorageFileByAttributeValue<TResponse>(string storagePath, string attribute, string attributeValue, string documentType)
                        where TResponse : class
        {
            if (File.Exists(storagePath))
            {
                var zip = ZipFileExtended.Open(storagePath, _logger);
                var fileList = zip.GetEntries();
                foreach (var jsonFilename in fileList.Where(w => w.EndsWith("." + documentType + ".json")))
                {
                    var storedObject = zip.GetJsonEntry<TResponse>(jsonFilename);
                    if (storedObject != null)
                    {
                        // The attribute is resolved as a public property of TResponse. An unknown
                        // name never matches, and every entry of the type is deserialized until
                        // one does.
                        var propertyInfo = typeof(TResponse).GetProperty(attribute);
                        if (propertyInfo != null)
                        {
                            var value = propertyInfo.GetValue(storedObject);
                            // The property value is compared through ToString with an exact,
                            // case-sensitive match; null values never match.
                            if (value != null && value.ToString() == attributeValue)
                            {
                                return storedObject;
                            }
                        }
                    }

                }
            }

            return null;
        }



        private TReturn _GetLastStoreElement<TReturn>(Boolean onlyActual = true) where TReturn : class
        {
            String returnType;
            // Maps the type to the entry suffix used in zip names; any other type throws before
            // the disk is touched.
            if (typeof(TReturn) == typeof(Document))
            {
                returnType = "document";
            }
            else if (typeof(TReturn) == typeof(FiscalResponse))
            {
                returnType = "response";
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(TReturn), "Type argument for this method must be Document or FiscalResponse");
            }

            // The newest object of the open period wins. The zips are consulted only when the open
            // period has none of this type and onlyActual is false.
            var result = _fileStorage.GetLastObject<TReturn>();
            if (result != null)
            {
                return result;
            }

            if (onlyActual)
            {
                return null;
            }

            var zips = new DirectoryInfo(_GetDocumentPath()).EnumerateFiles("*.zip");

            // Zips are walked from the highest number down; the number is the text before the
            // first underscore, and a name without one makes Substring throw. Within a zip,
            // descending name order puts the latest store timestamp first, so the first zip with
            // any entry of the type decides.
            foreach (var zip in zips.OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf("_", StringComparison.InvariantCulture)))))
            {
                var currentZipFile = ZipFileExtended.Open(zip.FullName, _logger);

                var lastReturnTypeInstance = currentZipFile.GetEntries().Where(w => w.EndsWith("." + returnType + ".json"))
                    .OrderByDescending(o => o)
                    .FirstOrDefault();

                if (!string.IsNullOrEmpty(lastReturnTypeInstance))
                {
                    return currentZipFile.GetJsonEntry<TReturn>(lastReturnTypeInstance);
                }
            }

            return null;
        }

        private Document _GetLastDocumentWithDocumentType(DocumentType documentType, Boolean onlyActual = true)
        {
            // Open files are ranked by the integer before the first dot of their name, and
            // int.Parse throws for a name not of that form. Each file is deserialized in turn
            // until one has the wanted type.
            var actual = new DirectoryInfo(_GetActualPath());
            var enumerateFiles = actual.EnumerateFiles("*.document.json");
            var orderByDescending = enumerateFiles
                .Select(f => new { File = f, Number = int.Parse(Path.GetFileName(f.Name).Split('.')[0]) })
                .OrderByDescending(x => x.Number);
            foreach (var file in orderByDescending)
            {
                var lastDocument = JsonConvert.DeserializeObject<Document>(File.ReadAllText(file.File.FullName));
                if (lastDocument.DocumentType == documentType)
                {
                    return lastDocument;
                }
            }

            if (onlyActual)
            {
                return null;
            }

            // Falls back to the zips newest-first, reading every document entry of each until one
            // of the wanted type turns up.
            var zips = new DirectoryInfo(_GetDocumentPath()).EnumerateFiles("*.zip");

            foreach (var zip in zips.OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf("_", StringComparison.InvariantCulture)))))
            {
                var currentZipFile = ZipFileExtended.Open(zip.FullName, _logger);

                var lastDocumentFullName = currentZipFile.GetEntries().Where(w => w.EndsWith(".document.json")).
                    OrderByDescending(o => o).ToList();

                foreach (var lastDocNameFullName in lastDocumentFullName)
                {
                    var lastDocument = currentZipFile.GetJsonEntry<Document>(lastDocNameFullName);
                    if (lastDocument.DocumentType == documentType)
                    {
                        return lastDocument;
                    }
                }
            }

            return null;
        }

        private string _GetLastBookDateForDocumentFilePath()
        {
            // Ensures the documents folder exists, so the book-date file can be written even
            // before the first closing.
            var wurzelPath = _GetDocumentPath();
            Directory.CreateDirectory(wurzelPath);
            return Path.Combine(wurzelPath, "lastBookDateForDocumentType.json");
        }

        private void _StoreLastBookDateForDocumentType(DocumentType documentType, DateTimeOffset? bookDate)
        {
            List<BookDateEntry> bookDateEntries;

            var filename = _GetLastBookDateForDocumentFilePath();

            // The file holds a JSON list of BookDateEntry with the document type stored as an
            // integer. A missing file or a JSON null starts an empty list.
            if (File.Exists(filename))
            {
                var readAll = File.ReadAllText(filename);
                bookDateEntries = JsonConvert.DeserializeObject<List<BookDateEntry>>(readAll) ?? new List<BookDateEntry>();
            }
            else
            {
                bookDateEntries = new List<BookDateEntry>();
            }

            var entry = bookDateEntries.FirstOrDefault(e => e.DocumentType == (int)documentType);
            if (entry != null)
            {
                // Equal dates pass and only a strictly earlier one throws: with 10:00 stored,
                // 09:59 throws while 10:00 is accepted. If either date is null, the new value is
                // written without a check.
                if (entry.BookDate != null && bookDate != null)
                {
                    if (bookDate < entry.BookDate)
                    {
                        throw new InvalidOperationException(
                            $"book date to store must not be smaller than existing book date for document type \"{documentType}\" ({bookDate} / {entry.BookDate})");
                    }
                }

                entry.BookDate = bookDate;
            }
            else
            {
                bookDateEntries.Add(new BookDateEntry() { DocumentType = (int)documentType, BookDate = bookDate });
            }

            // The whole list is rewritten on each store.
            var replacementString = JsonConvert.SerializeObject(bookDateEntries, Formatting.Indented);
            FileOperation.WriteAllTextWithoutBuffering(filename, replacementString);
        }

        private DateTimeOffset? _GetLastBookDateForDocumentType(DocumentType documentType, bool tryAutoSetIfNull = false)
        {
            var filename = _GetLastBookDateForDocumentFilePath();

            // With auto-setting, a missing file is first created as an empty list, so the read
            // below always has a file and falls through to the derivation.
            if (!File.Exists(filename))
            {
                if (tryAutoSetIfNull)
                {
                    FileOperation.WriteAllTextWithoutBuffering(filename, "[]");
                }
                else
                {
                    return null;
                }
            }

            var readAll = File.ReadAllText(filename);
            var bookDateEntries = JsonConvert.DeserializeObject<List<BookDateEntry>>(readAll);
            var entry = bookDateEntries.FirstOrDefault(e => e.DocumentType == (int)documentType);
            // A type with no entry is derived from stored documents only in auto-set mode. An
            // existing entry is returned as it is, even with a null date, so a recorded null stops
            // further derivation.
            if (entry == null)
            {
                if (!tryAutoSetIfNull)
                {
                    return null;
                }

                return _TryAutoSetLastBookDateForDocumentType(documentType);
            }
            else
            {
                return entry?.BookDate;
            }
        }

        private DateTimeOffset? _TryAutoSetLastBookDateForDocumentType(DocumentType documentType)
        {
            DateTimeOffset? resultBookDate = null;
            // A failed scan is logged and returns null without recording anything, so the next
            // call retries. A successful scan records its result, null included, so later calls
            // read the file instead of rescanning.
            try
            {
                resultBookDate = _GetLastBookDateForDocumentTypeFromStoredDocuments(documentType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error while trying to auto set last book date for document type \"{documentType}");
                return default;
            }

            _StoreLastBookDateForDocumentType(documentType, resultBookDate);
            return resultBookDate;
        }

        private DateTimeOffset? _GetLastBookDateForDocumentTypeFromStoredDocuments(DocumentType documentType)
        {
            // Searches the open period and then all zips (onlyActual false) for the newest
            // document of the type.
            var document = _GetLastDocumentWithDocumentType(documentType, false);
            if (document != null && document.DocumentType == documentType)
            {
                return document.BookDate;
            }

            return null;
        }

        private FiscalResponse _GetLastStoredResponseWithSignature(Boolean onlyActual = true)
        {
            const String fileType = "response";
            var actual = new DirectoryInfo(_GetActualPath());
            var enumerableFiles = actual.EnumerateFiles($"*.{fileType}.json");
            var files = enumerableFiles.ToList();
            if (files.Any())
            {
                // Open responses are ranked by the integer before the first dot of their name,
                // newest first, and each is deserialized until one has a non-empty Signature.
                foreach (var file in files
                             .OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf(".", StringComparison.InvariantCulture)))))
                {
                    var lastFiscalResponse = JsonConvert.DeserializeObject<FiscalResponse>(File.ReadAllText(file.FullName));
                    if (lastFiscalResponse != null && !String.IsNullOrEmpty(lastFiscalResponse.Signature))
                    {
                        return lastFiscalResponse;
                    }
                }
            }

            if (onlyActual)
            {
                return null;
            }

            var zips = new DirectoryInfo(_GetDocumentPath()).EnumerateFiles("*.zip");

            // Then the zips by descending number, with entries newest-first within each and the
            // same signature test.
            foreach (var zip in zips.OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf("_", StringComparison.InvariantCulture)))))
            {
                var currentZipFile = ZipFileExtended.Open(zip.FullName, _logger);

                var lastDocumentFullName = currentZipFile.GetEntries().Where(w => w.EndsWith($".{fileType}.json")).OrderByDescending(o => o).
                    ToList();
                foreach (var fileFullName in lastDocumentFullName)
                {
                    var lastFiscalResponse = currentZipFile.GetJsonEntry<FiscalResponse>(fileFullName);
                    if (lastFiscalResponse != null && !String.IsNullOrEmpty(lastFiscalResponse.Signature))
                    {
                        return lastFiscalResponse;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// calc new filename -> {UniqueZipNumber}_{closingDate}_{endOfDayNumber}[.zip]
        /// </summary>
        /// <returns></returns>
        private string _GetNextEndOfDayFilename()
        {
            // Today's local date is used both in the name and to restart the closing counter. E.g.
            // with 7_<today>_1 and 8_<today>_2 on disk the next name is 9_<today>_3, while the
            // first closing of a new day gets closing number 1.
            var dateString = DateTime.Now.ToString("yyyyMMdd");
            var uniqueZipNumber = _GetNextDocumentZipNumber();
            var closingNumber = _GetNextClosingNumber(dateString);
            return $"{uniqueZipNumber}_{dateString}_{closingNumber}";
        }

        /// <summary>
        /// calc new unique number -> {UniqueZipNumber}
        /// </summary>
        /// <returns></returns>
        private int _GetNextDocumentZipNumber()
        {
            // A missing folder or no numbered zips gives 1. Only names with exactly two
            // underscores count, and a non-numeric prefix counts as 0. Gaps are not reused, e.g.
            // zips 3 and 5 give 6.
            var path = _GetDocumentPath();
            if (!Directory.Exists(path))
            {
                return 1;
            }

            var files = Directory.GetFiles(path, "*.zip", SearchOption.TopDirectoryOnly).ToList();
            var filescontent = files.Select(fullFileName => new { fullFileName, fileName = Path.GetFileName(fullFileName) })
                .Where(a => a.fileName.Count(n => n == '_') == 2)
                .Select(a => new { a, number = _GetFileNumber(a.fileName) }).Select(a => a.number).ToList();
            var value = filescontent.DefaultIfEmpty(0).Max();
            return value + 1;
        }

        private int _GetFileNumber(string fileName)
        {
            var returnValue = 0;
            if (String.IsNullOrEmpty(fileName))
            {
                return returnValue;
            }

            if (!fileName.Contains("_"))
            {
                return returnValue;
            }

            // A failed parse leaves 0, the same result as an empty name or one without an
            // underscore.
            int.TryParse(fileName.Substring(0, fileName.IndexOf('_')), out returnValue);
            return returnValue;
        }

        /// <summary>
        /// calc next closing number for the given date -> {EndOfDayNumber}
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        private int _GetNextClosingNumber(String dateString)
        {
            var path = _GetDocumentPath();
            if (!Directory.Exists(path))
            {
                return 1;
            }

            // Counts only numbered zips whose name contains _<date>_ for the given day, and
            // returns the highest closing number among them plus one.
            var files = Directory.GetFiles(path, "*.zip", SearchOption.TopDirectoryOnly).ToList();
            var filescontent = files.Select(fullFileName => new { fullFileName, fileName = Path.GetFileName(fullFileName) })
                .Where(a => a.fileName.Count(n => n == '_') == 2 && a.fileName.Contains("_" + dateString + "_"))
                .Select(a => new { a, number = _GetClosingNumber(a.fileName) }).Select(a => a.number).ToList();
            var value = filescontent.DefaultIfEmpty(0).Max();
            return value + 1;
        }

        private int _GetClosingNumber(string fileName)
        {
            var returnValue = 0;
            if (String.IsNullOrEmpty(fileName))
            {
                return returnValue;
            }

            if (!fileName.Contains("_"))
            {
                return returnValue;
            }

            // The closing number is what RightUntil returns after the underscore, cut at the dot
            // by LeftUntil; anything unparseable counts as 0.
            int.TryParse((fileName.RightUntil("_")).LeftUntil("."), out returnValue);
            return returnValue;
        }

        /// <summary>
        /// transmit EOD to cloud archiv
        /// </summary>
        private void _UploadDocumentEndOfDayFile(IFiscalModulImplementation fiscalModule, FiscalClient client,
            String eodFileName, String accessLicense, Boolean includeCleanup, String cloudApiKey, String cloudApiSecret, StoredDocumentFull fullDocument = null)
        {
            // The number read here is the zip number in front of the first underscore; it names
            // the cloud file, the cleanup marker and the trigger.
            var eodNumber = GetEndOfDayNumberOfFileName(eodFileName);
            var baseFileName = Path.GetFileName(eodFileName);
            // Drops the zip-number prefix, e.g. "12_<date>_3.zip" becomes "<date>_3.zip", which is
            // the local name of the doceod cloud file.
            var fileName = baseFileName.Substring(baseFileName.IndexOf('_') + 1);
            var cloudFileName = this._GetCloudFileName(fiscalModule, client.UniqueClientId, "doceod", eodNumber, fileName);

            // The zip is copied into the client's temporary upload folder and handed to the cloud
            // service from there. File.Copy without overwrite throws if that name already exists.
            File.Copy(eodFileName, cloudFileName);
            fiscalModule.CloudService.AddNewFile(client.UniqueClientId, cloudApiKey, cloudApiSecret, accessLicense, cloudFileName);
            // Progress is recorded after each registered upload, so a later
            // _UploadOldDocumentArchiveFiles run starts after this zip.
            _UpdateLastUploadStateFileName(eodFileName);
            if (includeCleanup)
            {
                _CreateDocumentCleanup(fiscalModule, client, accessLicense, eodNumber, cloudApiKey, cloudApiSecret);
            }
            if (fullDocument != null)
            {
                // The trigger bundle carries the zip number as text in AdditionalInfo and is sent
                // under the local name "trig".
                fullDocument.AdditionalInfo = eodNumber.ToString();
                _UploadToCloud(fiscalModule,
                                client,
                                client.UniqueClientId,
                                "doctrigger",
                                eodNumber,
                                "trig",
                                fullDocument,
                                accessLicense,
                                cloudApiKey,
                                cloudApiSecret);
            }

        }

        private void _UpdateLastUploadStateFileName(String uploadedFileName)
        {
            var uploadStatusFilePath = Path.Combine(_GetDocumentPath(), "LastProcessedUploadFile.txt");

            // Stores only the file name and only moves forward: with 5_… recorded, uploading 4_…
            // leaves it unchanged. With no file yet the stored number counts as -1, so the first
            // upload is always recorded. GetEndOfDayNumberOfFileName throws if the recorded name
            // has no leading number.
            var lastUploadNumber = -1;
            if (File.Exists(uploadStatusFilePath))
            {
                var lastUploadFileName = File.ReadAllText(uploadStatusFilePath);
                lastUploadNumber = GetEndOfDayNumberOfFileName(lastUploadFileName);
            }

            if (lastUploadNumber < GetEndOfDayNumberOfFileName(uploadedFileName))
            {
                FileOperation.WriteAllTextWithoutBuffering(uploadStatusFilePath, Path.GetFileName(uploadedFileName));
            }
        }


        /// <summary>
        /// store object in separate file
        /// </summary>
        /// <param name="client"></param>
        /// <param name="uniqueClientId"></param>
        /// <param name="typeName"></param>
        /// <param name="uniqueNumber"></param>
        /// <param name="localFileName"></param>
        /// <param name="content"></param>
        private void _UploadToCloud(IFiscalModulImplementation fiscalModule, FiscalClient client, Guid uniqueClientId, String typeName,
                                    Int32 uniqueNumber, String localFileName, Object content, String accessLicenseId, String cloudApiKey, String cloudApiSecret)
        {
            // Does nothing while the module's cloud archive switch is off, even with a license.
            if (!fiscalModule.CloudArchive)
            {
                return;
            }

            var cloudFileName = this._GetCloudFileName(fiscalModule, uniqueClientId, typeName, uniqueNumber, localFileName);

            // The content is serialized to JSON into the upload folder under the derived cloud
            // name, then registered with the cloud service for that client.
            var json = JsonConvert.SerializeObject(content);
            FileOperation.WriteAllTextWithoutBuffering(cloudFileName, json);
            fiscalModule.CloudService.AddNewFile(client.UniqueClientId, cloudApiKey, cloudApiSecret, accessLicenseId, cloudFileName);
        }

        private void _UploadOldDocumentArchiveFiles(IFiscalModulImplementation fiscalModule, FiscalClient client, String documentPath, String cloudApiKey, String cloudApiSecret)
        {
            var accessLicenses = ClientLicensing.GetClientLicenseAccessLicenses(client.UniqueClientId, client.LicenseConsumerId, client.LicenseKey);
            var accessLicense = accessLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));
            // Without a CloudArchive license, old zips are not uploaded and no error is raised.
            if (!string.IsNullOrEmpty(accessLicense))
            {
                var lastUploadNumber = -1;
                var uploadStatusFilePath = Path.Combine(documentPath, "LastProcessedUploadFile.txt");
                if (File.Exists(uploadStatusFilePath))
                {
                    var lastUploadFileName = File.ReadAllText(uploadStatusFilePath);
                    lastUploadNumber = GetEndOfDayNumberOfFileName(lastUploadFileName);
                }

                var files = Directory.GetFiles(documentPath, "*.zip", SearchOption.TopDirectoryOnly).ToList();
                // Picks numbered zips whose number exceeds the last recorded upload, in ascending
                // order. Each upload advances the record, so a run that stops midway resumes after
                // the last zip that went through.
                var filesToCopy = files.Where(f => (Path.GetFileName(f).Count(n => n == '_')) == 2).
                                                    Select(f => new { numOfClosing = GetEndOfDayNumberOfFileName(f), fileName = f }).
                                                    Where(f => f.numOfClosing > lastUploadNumber).
                                                    OrderBy(f => f.numOfClosing).
                                                    Select(f => f.fileName);

                foreach (var filename in filesToCopy)
                {
                    // Old zips are sent without a cleanup marker and without a trigger bundle.
                    _UploadDocumentEndOfDayFile(fiscalModule, client, filename, accessLicense, false, cloudApiKey, cloudApiSecret);
                }
            }
        }

        private IEnumerable<string> _ClosingList(DateTime fromDate, DateTime tillDate)
        {
            // Dates come from the zip names, and times of day are dropped from both bounds. The
            // result is ordered by zip number, which is the order of the closings.
            return Directory.GetFiles(_GetDocumentPath(), "*.zip").Where(w =>
                _GetClosingDate(Path.GetFileName(w)).Between(fromDate.Date, tillDate.Date)).OrderBy(w => _GetFileNumber(Path.GetFileName(w)));
        }

        private void _CreateDocumentCleanup(IFiscalModulImplementation fiscalModule, FiscalClient client, String accessLicense, Int32 uniqueZipNumber, String cloudApiKey, String cloudApiSecret)
        {
            // Writes an empty marker file for the given zip number into the upload folder and
            // registers it like any other upload; only its name carries information.
            var localFilename = String.Format(CloudStoreConstants.FS_FILE_NAME_FORMAT, "C", uniqueZipNumber.ToString(), DateTime.Now.ToString("yyyyMMdd"), "doceod");

            // C_{UniqueNumber}_{yyyyMMdd}_doceod
            var cloudFileName = fiscalModule?.CloudService?.GetLocalClientTempUploadDirectory(client.UniqueClientId);
            var cloudCleanUp = Path.Combine(cloudFileName, localFilename);
            FileOperation.WriteAllTextWithoutBuffering(cloudCleanUp, "");
            fiscalModule.CloudService.AddNewFile(client.UniqueClientId, cloudApiKey, cloudApiSecret, accessLicense, cloudCleanUp);
        }

        internal void CleanEodDocuments(IFiscalModulImplementation fiscalModule, FiscalClient client, String cloudApiKey, String cloudApiSecret)
        {
            var uniqueZipNumber = _GetNextDocumentZipNumber();
            // Runs only when at least one numbered zip exists, and targets the highest existing
            // zip number, the next number minus one; e.g. with zips up to 8 the marker names 8.
            if (uniqueZipNumber > 1)
            {
                var accessLicenses = ClientLicensing.GetClientLicenseAccessLicenses(client.UniqueClientId, client.LicenseConsumerId, client.LicenseKey);
                var accessLicense = accessLicenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

                _CreateDocumentCleanup(fiscalModule, client, accessLicense, _GetNextDocumentZipNumber() - 1, cloudApiKey, cloudApiSecret);
            }
        }

        internal void CheckAndUploadOldDocumentFiles(IFiscalModulImplementation fiscalModule, FiscalClient client, String cloudApiKey, String cloudApiSecret)
        {
            var documentPath = _GetDocumentPath();
            if (!Directory.Exists(documentPath))
            {
                LogWarning("Old Documents can't be found because, DocumentPath (" + documentPath + ") doesn't exists");
                return;
            }

            // Renaming comes first, so unnumbered zips gain a number and the two-underscore form,
            // which the upload step requires before it considers them.
            _RenameDocumentArchiveFiles(documentPath);
            _UploadOldDocumentArchiveFiles(fiscalModule, client, documentPath, cloudApiKey, cloudApiSecret);
        }

        /// <summary>
        /// regex search eod number in filename -> {UniqueZipNumber}_{EndOfDayNumber}
        /// </summary>
        private static Int32 GetEndOfDayNumberOfFileName(string lastfileName)
        {
            // Optionally skips a directory part up to the last slash or backslash, then requires
            // digits directly followed by an underscore, and a dotted extension at the end; e.g.
            // "docs\12_<date>_3.zip" yields 12.
            const string regexFilename = "^(?:(?:.*(?:\\/|\\\\))|)(?:(?<value>\\d+?)_.*)\\.\\S+$";
            var regex = System.Text.RegularExpressions.Regex.Match(lastfileName, regexFilename);
            if (!regex.Success || !regex.Groups["value"].Success)
            {
                throw new System.Exception("File name '" + lastfileName + "' doesn't contain end of day number!");
            }

            // Digits too many for an Int32 fail TryParse and throw as well.
            if (!int.TryParse(regex.Groups["value"].Value, out var number))
            {
                throw new System.Exception("File name end of day number of file '" + lastfileName + "' isn't a number!");
            }

            return number;
        }

        /// <summary>
        /// adding unique number for existing files -> {FileName}.zip => {UniqueZipNumber}_{ClosingDate}_{EndOfDayNumber}.zip
        /// </summary>
        /// <param name="documentPath"></param>
        private void _RenameDocumentArchiveFiles(string documentPath)
        {
            var files = Directory.GetFiles(documentPath, "*.zip", SearchOption.TopDirectoryOnly).ToList();
            // Zips with a single underscore are given the next free zip numbers in name order.
            // E.g. with numbered zips up to 3, "A_1.zip" and "B_1.zip" become "4_A_1.zip" and
            // "5_B_1.zip".
            var filesWithOnlyOneDash = files.Where(f => (Path.GetFileName(f).Count(n => n == '_')) == 1);
            if (filesWithOnlyOneDash.Count() > 0)
            {
                // Computed once, before renaming. _GetNextDocumentZipNumber ignores one-underscore
                // names, so the new numbers continue after the zips already numbered.
                int uniqueNumber = _GetNextDocumentZipNumber();

                foreach (var file in filesWithOnlyOneDash.OrderBy(f => f))
                {
                    var newFileName = Path.Combine(Path.GetDirectoryName(file),
                        $"{uniqueNumber}_{Path.GetFileName(file)}");
                    File.Move(file, newFileName);
                    uniqueNumber++;
                }
            }
        }

        /// <summary>
        /// get cloud filename (with path) for given parameters 
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="typeName"></param>
        /// <param name="uniqueNumber"></param>
        /// <param name="localFileName"></param>
        /// <returns></returns>
        private String _GetCloudFileName(IFiscalModulImplementation fiscalModule, Guid uniqueClientId, String typeName, Int32 uniqueNumber, String localFileName)
        {
            // Trigger files get the X prefix and every other upload gets U; with the number, local
            // name and type, this fills the name format. The folder is the client's temporary
            // upload directory from the cloud service.
            var cloudFileNamePrefix = typeName == "doctrigger" ? "X" : "U";
            var localFilename = String.Format(CloudStoreConstants.FS_FILE_NAME_FORMAT, cloudFileNamePrefix, uniqueNumber.ToString(), localFileName, typeName);
            var cloudFileName = fiscalModule?.CloudService.GetLocalClientTempUploadDirectory(uniqueClientId);
            return Path.Combine(cloudFileName, localFilename);
        }

        #endregion

        #region Error document storage methods

        private string _GetErrorDocumentPath()
        {
            // Path only; StoreDocumentErrorInformation creates the folder on first use.
            return Path.Combine(_GetDocumentPath(), "error");
        }


        #endregion

        #region update storage

        private void _UpdateDocumentStoreToPath()
        {

            // First conversion: an actual.zip left in the documents folder is unpacked into the
            // actual folder, then removed together with its .backup copy.
            var storageZip = Path.Combine(_GetDocumentPath(), "actual.zip");
            if (Directory.Exists(_GetDocumentPath()) && File.Exists(storageZip))
            {
                var basePath = _GetActualPath();
                var fastZip = new FastZip();
                fastZip.ExtractZip(storageZip, _GetActualPath(), string.Empty);
                File.Delete(storageZip);
                if (File.Exists(storageZip + ".backup"))
                {
                    File.Delete(storageZip + ".backup");
                }
            }
            // Second conversion, triggered by a missing index.file: loose document files are
            // re-added through _fileStorage so that it builds its index, and the originals are
            // deleted.
            if (!File.Exists(Path.Combine(_GetActualPath(), "index.file")))
            {
                _logger.LogInformation("Converting document storage from older version than 1.3.3...");

                var actual = new DirectoryInfo(_GetActualPath());
                var results = actual.EnumerateFiles("*.document.json").ToList();
                foreach (var result in results)
                {
                    var additionalAttributes = new Dictionary<String, String>();
                    var document = JsonConvert.DeserializeObject<Document>(File.ReadAllText(result.FullName));

                    // The response file is found by swapping the type segment of the document
                    // path.
                    var respFilename = result.FullName.Replace(".document.", ".response.");
                    var match = respFilename.Split('_');
                    // The split runs over the full path, so fewer than two parts means no
                    // underscore anywhere in it. The marker-based name cannot be read then, so the
                    // index is rebuilt from the existing files instead, and the loop ends after
                    // that single rebuild.
                    if (match.Length < 2)
                    {
                        // new 1.3.3b structure NOT fulfilled
                        _logger.LogWarning("Index file not found, but structure already converted. Rebuilding index...");
                        _fileStorage.RebuildIndex(
                            typeof(Document),
                            (string filename, Type type) =>
                            {
                                if (type == typeof(Document))
                                {
                                    return JsonConvert.DeserializeObject<Document>(File.ReadAllText(filename));
                                }
                                else if (type == typeof(FiscalResponse))
                                {
                                    return JsonConvert.DeserializeObject<FiscalResponse>(File.ReadAllText(filename));
                                }
                                else
                                {
                                    throw new NotSupportedException($"Type '{type}' not supported.");
                                }
                            },
                            filename =>
                            {
                                // Rebuilt objects take their FileDateTime from the file's creation
                                // time with three fractional digits, not the five written at store
                                // time.
                                var fileInfo = new FileInfo(filename);

                                return new Dictionary<String, String>()
                                {
                                            {FileDateTimeAttribute, fileInfo.CreationTime.ToString("yyyyMMddHHmmssfff") }
                                };
                            }
                        );
                        return;
                    }

                    var creationDateString = match[1].Substring(6); // strip "{date}" prefix
                    // match[1] is the path text between its first and second underscores. For a
                    // name "..._{date}<timestamp>_{Guid}..." this keeps just the timestamp.
                    additionalAttributes.Add(FileDateTimeAttribute, creationDateString);
                    FiscalResponse fiscalResponse = null;
                    if (File.Exists(respFilename))
                    {
                        fiscalResponse = JsonConvert.DeserializeObject<FiscalResponse>(File.ReadAllText(respFilename));
                    }

                    // Re-added without the upload callback, so the conversion never uploads. The
                    // old files are deleted only after AddObjects returns.
                    _fileStorage.AddObjects(document, additionalAttributes, fiscalResponse);
                    File.Delete(result.FullName);
                    if (File.Exists(respFilename))
                    {
                        File.Delete(respFilename);
                    }
                }
            }
        }

        #endregion

        #region export dep131

        private DateTimeOffset? _GetLastNullReceiptDocumentDateTime()
        {
            const String fileType = "document";
            var actual = new DirectoryInfo(_GetActualPath());
            var enumerableFiles = actual.EnumerateFiles($"*.{fileType}.json");
            var files = enumerableFiles.ToList();
            if (files.Any())
            {
                // Newest open document first, by the integer before the first dot; then the zips
                // newest-first, with entry names in descending order within each.
                foreach (var file in files.OrderByDescending(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf(".", StringComparison.InvariantCulture)))))
                {
                    var lastDocument = JsonConvert.DeserializeObject<Document>(File.ReadAllText(file.FullName));
                    if (lastDocument.DocumentType == DocumentType.NullReceipt)
                    {
                        return lastDocument.BookDate;
                    }
                }
            }

            var zips = new DirectoryInfo(_GetDocumentPath()).EnumerateFiles("*.zip");

            // Archives are ordered numerically by the zip number, so archive 10 sorts after 9.
            foreach (var zip in zips.OrderByDescending(o => _GetFileNumber(o.Name)))
            {
                var currentZipFile = ZipFileExtended.Open(zip.FullName, _logger);

                var lastDocumentFullName = currentZipFile.GetEntries().Where(w => w.EndsWith($".{fileType}.json")).OrderByDescending(o => o).
                    ToList();
                foreach (var fileFullName in lastDocumentFullName)
                {
                    var lastDocument = currentZipFile.GetJsonEntry<Document>(fileFullName);
                    if (lastDocument.DocumentType == DocumentType.NullReceipt)
                    {
                        return lastDocument.BookDate;
                    }
                }
            }

            return null;
        }

        private DateTimeOffset? _GetFirstReceiptDocumentDateTime()
        {
            const String fileType = "document";
            var zips = new DirectoryInfo(_GetDocumentPath()).EnumerateFiles("*.zip");

            // Searches in the opposite direction to the null-receipt lookup: oldest zip first,
            // with entries in ascending name order. The open period is read only when no zip holds
            // a receipt.
            foreach (var zip in zips.OrderBy(o => _GetFileNumber(o.Name)))
            {
                var currentZipFile = ZipFileExtended.Open(zip.FullName, _logger);

                var lastDocumentFullName = currentZipFile.GetEntries().Where(w => w.EndsWith($".{fileType}.json")).OrderBy(o => o).
                    ToList();
                foreach (var firstDocFileName in lastDocumentFullName)
                {
                    var firstDocument = currentZipFile.GetJsonEntry<Document>(firstDocFileName);
                    if (firstDocument.DocumentType == DocumentType.Receipt)
                    {
                        return firstDocument.BookDate;
                    }
                }
            }

            var actual = new DirectoryInfo(_GetActualPath());
            var enumerableFiles = actual.EnumerateFiles($"*.{fileType}.json");
            var files = enumerableFiles.ToList();
            if (files.Any())
            {
                foreach (var file in files.OrderBy(f => Convert.ToInt32(f.Name.Substring(0, f.Name.IndexOf(".", StringComparison.InvariantCulture)))))
                {
                    var lastDocument = JsonConvert.DeserializeObject<Document>(File.ReadAllText(file.FullName));
                    if (lastDocument.DocumentType == DocumentType.Receipt)
                    {
                        return lastDocument.BookDate;
                    }
                }
            }

            return null;
        }

        internal static (List<StoredDocument>, FiscalClient) ProcessDocumentZipFile(string filename, ILogger logger)
        {
            var zip = ZipFileExtended.Open(filename, logger);
            var parentZip = Path.GetFileNameWithoutExtension(filename);
            var fileList = zip.GetEntries();
            var documents = new List<StoredDocument>();
            // Fallback patterns for pairing a document with a response whose name differs: a
            // lowercase hex guid after the {Guid} marker, and a digit run after {FDocNr}.
            var checkFilenames = new Dictionary<String, String>()
            {
                {"Guid", @"a-f0-9\-"},
                {"FDocNr", "0-9"},
            };
            foreach (var document in fileList.Where(w => w.EndsWith("document.json")))
            {
                var response = document.Replace("document.json", "response.json");
                // A response whose name differs only in the type suffix is taken first.
                if (fileList.Contains(response))
                {
                    documents.Add(new StoredDocument(parentZip, zip.GetJsonEntry<Document>(document),
                        zip.GetJsonEntry<FiscalResponse>(response)));
                }
                else
                {
                    response = string.Empty;
                    foreach (var search in checkFilenames.Keys)
                    {
                        // Builds patterns such as {Guid}(?<Guid>[a-f0-9\-]+). On a match, it takes
                        // the first response entry whose name contains the captured value; the
                        // keys are tried in turn, and the first one that finds a response wins.
                        var r = new Regex($@"{{{search}}}(?<{search}>[{checkFilenames[search]}]+)");
                        var match = r.Match(document);
                        if (match.Success)
                        {
                            response = fileList.FirstOrDefault(w =>
                                w.Contains(match.Groups[search].Value) &&
                                w.EndsWith("response.json"));
                            if (!string.IsNullOrEmpty(response))
                            {
                                break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(response))
                    {
                        documents.Add(new StoredDocument(parentZip, zip.GetJsonEntry<Document>(document),
                            zip.GetJsonEntry<FiscalResponse>(response)));
                    }
                    else
                    {
                        documents.Add(new StoredDocument(parentZip, zip.GetJsonEntry<Document>(document), null));
                    }
                }
            }

            // First throws when the zip has no fiscalclient.json entry, as with a closing that
            // found no client snapshot in the open folder.
            var client = zip.GetJsonEntry<FiscalClient>(fileList.First(f => f.EndsWith("fiscalclient.json")));

            // The list keeps the zip's entry order and includes documents without any response,
            // paired with null.
            return (documents, client);
        }

        #endregion

    }
}
