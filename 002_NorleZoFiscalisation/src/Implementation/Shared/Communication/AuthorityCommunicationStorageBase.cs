/*
 * Packs a batch of accepted documents into one zip archive written to a caller-supplied stream.
 * For each document it looks up the queued document's date, writes the document's transfer data as
 * a JSON entry, and then writes that document's queued journal entries. The raw authority response
 * is written as a final entry. Derived classes supply the content, journal and date lookups, and
 * the constructor requires a logger and a non-empty client ID.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    internal abstract class AuthorityCommunicationStorageBase
    {
        protected readonly ILogger _logger;
        protected readonly Guid _uniqueClientId;

        public abstract AuthorityCommunicationTransferData? GetDocumentContent(
            Guid documentIdentifier,
            Guid? responseIdentifier);

        public abstract IEnumerable<AuthorityJournalEntry> GetQueuedDocumentJournalContent(
            Guid documentIdentifier);

        /// <summary>
        /// CreateAcceptedZip calls this with a null response ID and onlySearchInQueued set to true;
        /// a null result there throws and stops the archive partway through.
        /// </summary>
        protected abstract DateTimeOffset? GetDocumentDate(
            Guid documentIdentifier,
            Guid? responseIdentifier,
            bool onlySearchInQueued);

        public AuthorityCommunicationStorageBase(
            ILogger logger,
            Guid uniqueClientId)
        {
            // A null logger fails construction at once instead of failing later on first use.
            _logger = logger
                ?? throw new ArgumentNullException(nameof(logger));

            // Guid.Empty is rejected, so every instance holds a real client ID.
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentException(
                    "Unique client ID must not be empty.",
                    nameof(uniqueClientId));
            }

            _uniqueClientId = uniqueClientId;
        }

        protected void CreateAcceptedZip(
            Stream acceptedStream,
            Guid requestIdentifier,
            IEnumerable<Guid> documentIdentifiers,
            string rawResponseFromAuthority)
        {
            // SharpZipLib's ZipOutputStream owns its base stream by default, so leaving this block
            // also closes acceptedStream.
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(acceptedStream))
            {
                foreach (Guid documentIdentifier in documentIdentifiers)
                {
                    DateTimeOffset documentDate = GetDocumentDate(
                        documentIdentifier,
                        null,
                        true)
                        ?? throw new InvalidOperationException($"No document date found for document {documentIdentifier}.");

                    // The stamp is a fixed 17 digits down to milliseconds, so with equal offsets,
                    // sorting entry names by text also sorts them by time.
                    string documentDatePrefix = documentDate.ToString("yyyyMMddHHmmssfff");

                    string documentTransferFileName = $"{documentDatePrefix}_{documentIdentifier}.{"raw"}";
                    // If no transfer data is found, Newtonsoft serializes the null as the text
                    // "null", and that text becomes the entry.
                    string documentTransferFileContent = JsonConvert.SerializeObject(GetDocumentContent(
                        documentIdentifier,
                        null));

                    _AddEntryToZipArchive(
                        zipOutputStream,
                        documentTransferFileName,
                        documentTransferFileContent);

                    // Each document's journal entries come directly after that document's own
                    // entry in the archive.
                    IEnumerable<AuthorityJournalEntry> journalEntries = GetQueuedDocumentJournalContent(documentIdentifier);

                    foreach (AuthorityJournalEntry journalEntry in journalEntries)
                    {
                        string journalDatePrefix = journalEntry.JournalDate.ToString("yyyyMMddHHmmssfff");

                        string journalEntryFileName = $"{journalDatePrefix}_{journalEntry.DocumentOrRequestIdentifier}.{"jour"}";
                        string journalEntryFileContent = journalEntry.Content;

                        _AddEntryToZipArchive(
                            zipOutputStream,
                            journalEntryFileName,
                            journalEntryFileContent);
                    }
                }
                
                // This fixed name is added once, after all document and journal entries.
                string rawFileName = $"response.raw";

                _AddEntryToZipArchive(
                    zipOutputStream,
                    rawFileName,
                    rawResponseFromAuthority);

                // Finish writes the zip central directory; without it the archive cannot be read.
                zipOutputStream.Finish();
            }
        }

        private void _AddEntryToZipArchive(
            ZipOutputStream zipOutputStream,
            string entryName,
            string entryContent)
        {
            using (MemoryStream zipEntryInputStream = new MemoryStream())
            {
                using (StreamWriter streamWriter =
                       new StreamWriter(zipEntryInputStream))
                {
                    // StreamWriter encodes the text as UTF-8 by default, and Flush pushes it into
                    // the memory stream before it is copied.
                    streamWriter.Write(entryContent);
                    streamWriter.Flush();

                    // Rewinding is needed because writing leaves the position at the end, and the
                    // copy would then read zero bytes.
                    zipEntryInputStream.Seek(
                        0,
                        SeekOrigin.Begin);

                    // The entry timestamp is local wall-clock time at packing, not the document or
                    // journal date.
                    var archiveZipEntry =
                        new ZipEntry(entryName) { DateTime = DateTime.Now };

                    zipOutputStream.PutNextEntry(
                        archiveZipEntry);

                    // StreamUtils.Copy moves the content in 4096-byte chunks through this buffer.
                    StreamUtils.Copy(
                        zipEntryInputStream,
                        zipOutputStream,
                        new byte[4096]);

                    // CloseEntry finishes this entry's size and CRC before the next PutNextEntry.
                    zipOutputStream.CloseEntry();
                }
            }
        }
    }
}
