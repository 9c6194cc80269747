/*
 * Keeps the set of document GUIDs recorded for one client, both in a list in memory and in a text
 * file of one GUID per line in the client's local data directory. The constructor loads the file,
 * or, when no file exists, builds the list from every document in fiscal storage and writes the
 * file. Lookups read only the in-memory list. Storing a document appends its GUID to both the list
 * and the file unless it is already present. File errors are logged with the client id and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Canada.TransactionStore
{
    /// <summary>
    /// Document references are stored one per line in a single file.
    /// </summary>
    public class DocumentReferenceFileStoreCanada : LoggingBase, IDocumentReferenceStoreCanada
    {
        private const string FS_REFERENCE_FILE_NAME = "canadaDocumentReferences.dat";
        /// <summary>
        /// In-memory copy of the file contents; it is filled once in the constructor and kept in
        /// step by _AddDocumentToReferences.
        /// </summary>
        private List<Guid> _referenceList;
        private Guid _uniqueClientId;
        private TrustedFiscalModule _trustedFiscalModule;

        #region Constructors
        public DocumentReferenceFileStoreCanada(ILogger logger, Guid uniqueClientId, TrustedFiscalModule trustedFiscalModule)
            : base(logger, "DocumentReferenceFileStoreCanada")
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            _uniqueClientId = uniqueClientId;
            _trustedFiscalModule = trustedFiscalModule;
            
            // Loading runs here, so a read error or a malformed line in the file makes
            // construction throw.
            _referenceList = _LoadDocumentReferences().ToList();
        }
        #endregion
        #region Public
        public bool FindDocumentReference(Guid documentGuid)
        {
            // A linear scan over the list, so lookups never reread the file.
            return _referenceList.Any(x => x == documentGuid);
        }

        public void StoreDocumentReference(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            _AddDocumentToReferences(document.DocumentGuid);
        }
        #endregion

        #region Private
        private string _GetLocalClientDirectory()
        {
            return TrustedFiscalModule.GetStaticStandardLocalClientDataPath(_uniqueClientId);
        }

        private IEnumerable<StoredDocument> _GetAllStoredDocuments(DateTime? start = null, DateTime? end = null)
        {
            // Missing bounds widen to DateTime.MinValue and MaxValue, which is how the rebuild
            // fetches every stored document.
            return _trustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.FetchStoredDocuments(start ?? DateTime.MinValue, end ?? DateTime.MaxValue);
        }

        /// <summary>
        /// When createIfItDoesNotExist is false the path is only computed, so callers check
        /// File.Exists themselves.
        /// </summary>
        private string _GetReferenceFilePath(bool createIfItDoesNotExist = false)
        {
            string localClientDirectory = _GetLocalClientDirectory();

            if (createIfItDoesNotExist)
            {
                Directory.CreateDirectory(localClientDirectory);
            }

            string referenceFilePath = Path.Combine(_GetLocalClientDirectory(), FS_REFERENCE_FILE_NAME);

            if (createIfItDoesNotExist && !File.Exists(referenceFilePath))
            {
                // The using block closes the new empty file at once, so later writes can open it.
                using (File.Create(referenceFilePath)) { }
            }

            return referenceFilePath;
        }

        private List<Guid> _LoadDocumentReferences()
        {
            List<Guid> documentReferences = null;

            try
            {
                string referenceFilePath = _GetReferenceFilePath();

                if (File.Exists(referenceFilePath))
                {
                    // Blank lines are skipped, but any other line that is not a GUID makes
                    // Guid.Parse throw.
                    documentReferences = File.ReadAllLines(referenceFilePath)
                       .Where(line => !string.IsNullOrWhiteSpace(line))
                       .Select(line => Guid.Parse(line))
                       .ToList();
                }
            }
            catch (Exception exception)
            {
                LogError(exception, $"Error storing references to DocumentReferenceFileStore" +
                    $" ({nameof(_uniqueClientId)}: {_uniqueClientId})");
                throw;
            }

            // Still null only when no file exists; an existing empty file gives an empty list and
            // no rebuild.
            if (documentReferences == null)
            {
                documentReferences = new List<Guid>();
                //No reference file, we need to generate it
                IEnumerable<StoredDocument> documents = _GetAllStoredDocuments();
                foreach (var doc in documents)
                {
                    documentReferences.Add(doc.Document.DocumentGuid);
                }

                // No file is written when storage holds no documents, so the next construction
                // scans storage again.
                if (documentReferences.Count > 0)
                {
                    _StoreDocumentReferences(documentReferences);
                }
            }           

            return documentReferences;
        }

        private void _StoreDocumentReferences(List<Guid> references)
        {
            try
            {
                string referenceFilePath = _GetReferenceFilePath(true);

                if (File.Exists(referenceFilePath))
                {
                    File.Delete(referenceFilePath);
                }

                // The whole list replaces the file contents, one GUID string per line.
                File.WriteAllLines(referenceFilePath, references.Select(x => x.ToString()));
            }
            catch (Exception exception)
            {
                LogError(exception, $"Error storing references to DocumentFileStore" +
                    $" ({nameof(_uniqueClientId)}: {_uniqueClientId})");
                throw;
            }
        }

        private void _AddDocumentToReferences(Guid reference)
        {
            // Duplicates are ignored, so this method appends each GUID to the file at most once.
            if (!_referenceList.Any(x => x == reference))
            {
                _referenceList.Add(reference);
                try
                {
                    string referenceFilePath = _GetReferenceFilePath(true);

                    // Appending writes only the new line instead of rewriting the whole file.
                    File.AppendAllLines(referenceFilePath, new string[] { reference.ToString() });
                }
                catch (Exception exception)
                {
                    LogError(exception, $"Error storing references to DocumentFileStore" +
                        $" ({nameof(_uniqueClientId)}: {_uniqueClientId})");
                    throw;
                }
            }
        }
        #endregion
    }
}
