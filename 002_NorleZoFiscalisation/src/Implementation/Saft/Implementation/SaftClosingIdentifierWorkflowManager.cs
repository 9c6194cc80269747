/*
 * Workflow manager that splits output by closing identifier. It accepts every document and raises
 * its flags when a pushed document's identifier differs from the one it remembers.
 */
using System;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftClosingIdentifierWorkflowManager : ISaftWorkflowManager
    {
        private readonly bool _exportFilePerClosing;
        private string _closingIdentifier = string.Empty;

        public SaftClosingIdentifierWorkflowManager(bool exportFilePerClosing)
        {
            _exportFilePerClosing = exportFilePerClosing;
        }

        public bool PushAuditLog { get; private set; }
        public bool ExportFile { get; private set; }

        public bool IsValidForReport(StoredDocument storedDocument)
        {
            // All documents are allowed
            return true;
        }

        /// <summary>
        /// Only the first call has an effect, remembering the first identifier and clearing both
        /// flags. Later calls return early and leave the flags as AfterDocumentPush set them.
        /// </summary>
        public void BeforeDocumentPush(StoredDocument storedDocument)
        {
            if (!string.IsNullOrWhiteSpace(_closingIdentifier)) return;
            _closingIdentifier = storedDocument.ClosingIdentifier;
            PushAuditLog = false;
            ExportFile = false;
        }

        /// <summary>
        /// For example, after documents with identifier A, a pushed document with B makes B the
        /// remembered value and requests an audit log push. A file export is also requested when
        /// exportFilePerClosing is true.
        /// </summary>
        public void AfterDocumentPush(StoredDocument storedDocument)
        {
            if (string.IsNullOrWhiteSpace(_closingIdentifier))
            {
                throw new Exception("BeforeDocumentPush is not called!");
            }
            if (_closingIdentifier == storedDocument.ClosingIdentifier)
            {
                PushAuditLog = false;
                ExportFile = false;
            }
            else
            {
                _closingIdentifier = storedDocument.ClosingIdentifier;
                PushAuditLog = true;
                ExportFile = _exportFilePerClosing;
            }
        }

        /// <summary>
        /// At the end the audit log is always pushed; a final export is requested only in
        /// per-closing mode.
        /// </summary>
        public void DocumentEnds()
        {
            PushAuditLog = true;
            ExportFile = _exportFilePerClosing;
        }
    }
}
