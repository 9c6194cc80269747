/*
 * Plain data holder for one audit log record in the SAF-T model, collected in the AuditLogEntries
 * list of SaftDocument.
 */
using NorleZo.Fiscalisation.Model.AuditLog;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftAuditLogEntry
    {
        public Guid RecordId { get; set; }
        public LogEntryType LogEntryType { get; set; }
        /// <summary>
        /// Both are nullable, so an entry need not refer to a document or carry an amount.
        /// </summary>
        public Guid? DocumentGuid { get; set; }
        public string UserId { get; set; }
        public DateTime RecordDateTime { get; set; }
        public string Message { get; set; }
        public string Identifier { get; set; }
        public decimal? Amount { get; set; }
    }
}
