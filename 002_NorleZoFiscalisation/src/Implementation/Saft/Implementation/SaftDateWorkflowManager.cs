/*
 * Workflow manager that splits output by calendar day or by month of the documents' book dates,
 * accepting only documents whose book day lies within the given days. The first BeforeDocumentPush
 * records a start date. Every later check compares a document's date with it and, when a new day
 * or month begins, requests an export and moves the start date forward.
 */
using System;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftDateWorkflowManager : ISaftWorkflowManager
    {
        private readonly bool _isDaily;
        private readonly bool _useAuditLog;
        private readonly DateTime _dateFrom;
        private readonly DateTime _dateTo;
        /// <summary>
        /// MinValue marks that no document has been seen yet.
        /// </summary>
        private DateTime _startDate = DateTime.MinValue;

        public bool PushAuditLog { get; private set; }
        public bool ExportFile { get; private set; }

        public SaftDateWorkflowManager(bool isDaily, bool useAuditLog, DateTime dateFrom, DateTime dateTo)
        {
            _isDaily = isDaily;
            _useAuditLog = useAuditLog;
            // Only the date part of each bound is kept, so both end days count in full.
            _dateFrom = dateFrom.Date;
            _dateTo = dateTo.Date;
        }

        public bool IsValidForReport(StoredDocument storedDocument)
        {
            if (storedDocument == null || storedDocument.Document == null)
            {
                return false;
            }
            var docDate = storedDocument.Document.BookDate.Date;
            if (docDate < _dateFrom || docDate > _dateTo)
                return false;
            return true;
        }

        public void BeforeDocumentPush(StoredDocument storedDocument)
        {
            // Later documents are checked before their push, so the file for the old period is
            // exported before the first document of the new period goes in.
            var dateTime = storedDocument.Document.BookDate.DateTime;
            if (_startDate == DateTime.MinValue)
            {
                _startDate = dateTime;

                PushAuditLog = false;
                ExportFile = false;
            }
            else
            {
                DocumentPush(storedDocument);
            }
        }

        /// <summary>
        /// BeforeDocumentPush has already moved the start date for this same document, so this
        /// check sees the same day and clears both flags.
        /// </summary>
        public void AfterDocumentPush(StoredDocument storedDocument)
        {
            DocumentPush(storedDocument);
        }

        /// <summary>
        /// The end always requests a final export; the audit log is pushed only when it was
        /// enabled.
        /// </summary>
        public void DocumentEnds()
        {
            PushAuditLog = _useAuditLog;
            ExportFile = true;
        }

        private void DocumentPush(StoredDocument storedDocument)
        {
            if (_startDate == DateTime.MinValue)
            {
                throw new Exception("BeforeDocumentPush is not called!");
            }

            var dateTime = storedDocument.Document.BookDate.DateTime;
            if (_startDate.Date == dateTime.Date)
            {
                PushAuditLog = false;
                ExportFile = false;
            }
            else
            {
                if (_isDaily)
                {
                    // A document one day after the start date gives 1 and opens a new file. An
                    // earlier document gives a negative count and changes nothing.
                    if ((dateTime.Date - _startDate.Date).Days > 0)
                    {
                        PushAuditLog = _useAuditLog;
                        ExportFile = true;
                        _startDate = dateTime;
                    }
                    else
                    {
                        PushAuditLog = false;
                        ExportFile = false;
                    }
                    
                }
                else
                {
                    // Months are counted across years: a start in month 11 and a document in month
                    // 2 of the next year give 1*12 + 2 - 11 = 3, which is above 0, so a new file
                    // begins.
                    if ((dateTime.Year - _startDate.Year) * 12 + dateTime.Month - _startDate.Month > 0)
                    {
                        PushAuditLog = _useAuditLog;
                        ExportFile = true;
                        _startDate = dateTime;
                    }
                    else
                    {
                        PushAuditLog = false;
                        ExportFile = false;
                    }
                }
            }
        }


    }
}
