/*
 * Data record for one audit log entry: client id, timestamp, entry type, message, and an optional
 * document GUID, user and amount, plus an identifier and a signature. The parameterless
 * constructor leaves every property at its default; the other constructor sets every property
 * except Signature.
 */
using System;

namespace NorleZo.Fiscalisation.Model.AuditLog
{
    public class AuditLogEntry
    {
        public AuditLogEntry()
        {
        }

        /// <summary>
        /// The optional arguments leave message and identifier as empty strings rather than null,
        /// and documentGuid, user and amount as null; auditDateTime is stored as RecordDateTime.
        /// </summary>
        public AuditLogEntry(
            Guid uniqueClientId,
            DateTime auditDateTime,
            LogEntryType logEntryType,
            string message = "",
            Guid? documentGuid = null,
            User user = null,
            decimal? amount = null,
            string identifier = "")
        {
            this.UniqueClientId = uniqueClientId;
            this.RecordDateTime = auditDateTime;
            this.LogEntryType = logEntryType;
            this.Message = message;
            this.DocumentGuid = documentGuid;
            this.User = user;
            this.Amount = amount;
            this.Identifier = identifier;
        }

        public DateTime RecordDateTime
        {
            get;
            set;
        }

        public Guid UniqueClientId
        {
            get;
            set;
        }

        public LogEntryType LogEntryType
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public Guid? DocumentGuid
        {
            get;
            set;
        }

        public User User
        {
            get;
            set;
        }

        /// <summary>
        /// No constructor sets this, so callers assign it separately.
        /// </summary>
        public string Signature
        {
            get;
            set;
        }

        public decimal? Amount
        {
            get;
            set;
        }

        public string Identifier
        {
            get;
            set;
        }
    }
}
