/*
 * Drives SAF-T report generation by filtering documents from the document repository and pushing
 * them one by one into the data extractor. Before and after each push, the workflow manager
 * decides whether pending audit log entries are pushed and whether the collected data is closed
 * off as a file. Closing a file maps the extractor's document through the mapper, hands it to the
 * subclass's WriteReport and resets the extractor. The manager's flags are read right after each
 * of its calls, so the order of steps here matters.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public abstract class BaseSaftGenerator<TResult> where TResult : new()
    {
        private readonly ISaftWorkflowManager _saftWorkflowManager;
        /// <summary>
        /// Number of audit log entries already pushed in the current run; PushAuditLogs skips this
        /// many each time it re-reads the log.
        /// </summary>
        private int _auditLogEntriesPushed;

        protected abstract void WriteReport(TResult report, int fileNum, int totalCount);

        protected BaseSaftGenerator(ISaftDocumentRepository documentRepository, ISaftAuditLogRepository logRepository,
            ISaftDataExtractor dataExtractor, ISaftMapper<TResult> mapper, ISaftWorkflowManager saftWorkflowManager)
        {
            if (documentRepository == null)
            {
                throw new ArgumentNullException(nameof(documentRepository));
            }
            if (logRepository == null)
            {
                throw new ArgumentNullException(nameof(logRepository));
            }
            if (dataExtractor == null)
            {
                throw new ArgumentNullException(nameof(dataExtractor));
            }
            if (mapper == null)
            {
                throw new ArgumentNullException(nameof(mapper));
            }
            if (saftWorkflowManager == null)
            {
                throw new ArgumentNullException(nameof(saftWorkflowManager));
            }

            DocumentRepository = documentRepository;
            LogRepository = logRepository;
            DataExtractor = dataExtractor;
            Mapper = mapper;
            _saftWorkflowManager = saftWorkflowManager;
        }

        protected ISaftDocumentRepository DocumentRepository { get; private set; }
        protected ISaftAuditLogRepository LogRepository { get; private set; }
        protected ISaftDataExtractor DataExtractor { get; private set; }
        protected ISaftMapper<TResult> Mapper { get; private set; }

        /// <summary>
        /// fileNum numbers the files 1, 2, 3 in the order they are written. totalCount is the
        /// repository's closing count and is passed unchanged to every file.
        /// </summary>
        protected virtual void GenerateSaftReports()
        {
            var fileNum = 0;
            _auditLogEntriesPushed = 0;
            var totalCount = DocumentRepository.GetClosingCount();
            var documents = DocumentRepository.FetchDocuments();
            foreach (var storedDocument in documents)
            {
                if (!_saftWorkflowManager.IsValidForReport(storedDocument)) continue;

                // Exporting before the push closes the file that holds the earlier documents, so a
                // document that starts a new period lands in the next file.
                _saftWorkflowManager.BeforeDocumentPush(storedDocument);
                if (_saftWorkflowManager.PushAuditLog)
                {
                    PushAuditLogs();
                }
                if (_saftWorkflowManager.ExportFile)
                {
                    fileNum++;
                    GenerateSaftReport(fileNum, totalCount);
                }
                DataExtractor.PushDocument(storedDocument);
                _saftWorkflowManager.AfterDocumentPush(storedDocument);
                if (_saftWorkflowManager.PushAuditLog)
                {
                    PushAuditLogs();
                }
                if (_saftWorkflowManager.ExportFile)
                {
                    fileNum++;
                    GenerateSaftReport(fileNum, totalCount);
                }
            }

            // In export mode, a last file is written only if something was pushed since the
            // previous reset.
            _saftWorkflowManager.DocumentEnds();
            if (_saftWorkflowManager.PushAuditLog)
            {
                PushAuditLogs();
            }
            if (_saftWorkflowManager.ExportFile)
            {
                if (DataExtractor.HasPushedDocument)
                {
                    fileNum++;
                    GenerateSaftReport(fileNum, totalCount);
                }
                // If export mode wrote no file at all, for example because every document was
                // filtered out, generation fails with KeyNotFoundException.
                if (fileNum == 0)
                {
                    throw new KeyNotFoundException("No documents found to generate audit file.");
                }
            }
            else
            {
                // Without per-period export, the whole run becomes one report numbered 1 of 1. If
                // nothing was pushed, GenerateSaftReport throws InvalidOperationException.
                GenerateSaftReport(1, 1);
            }
        }

        protected virtual void PushAuditLogs()
        {
            // Each call reads the log from its start again, so the entries pushed by earlier calls are skipped.
            var entries = LogRepository.GetAuditLog().Skip(_auditLogEntriesPushed);
            foreach (var auditLogEntry in entries)
            {
                // A null entry ends the whole push, not just this entry.
                if (auditLogEntry == null) return;
                // Entries are taken only up to the book date of the last pushed document. The
                // first later entry stops the loop and, since it is not counted, is read again on
                // the next call; for example, an entry recorded one second after that book date
                // waits for the next document.
                if (DataExtractor.LastDocumentBookDate != null)
                {
                    if (auditLogEntry.RecordDateTime > DataExtractor.LastDocumentBookDate.Value)
                    {
                        break;
                    }
                }
                DataExtractor.PushAuditLog(auditLogEntry);
                _auditLogEntriesPushed++;
            }
        }

        /// <summary>
        /// Requires at least one push since the last reset; the reset afterwards starts the next
        /// file empty.
        /// </summary>
        protected virtual void GenerateSaftReport(int fileNum, int totalCount)
        {
            if (!DataExtractor.HasPushedDocument)
            {
                throw new InvalidOperationException("No document pushed in front of generating audit file.");
            }
            var saftdocument = DataExtractor.GetDocument();
            var document = Mapper.Map(saftdocument);
            WriteReport(document, fileNum, totalCount);
            DataExtractor.Reset();
        }
    }
}
