/*
 * Exposes the audit log storage for a fixed date range as an ISaftAuditLogRepository.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Storage.AuditLog;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client
{
    internal class ClientSaftAuditLogRepository : ISaftAuditLogRepository
    {
        private readonly AuditLogStorageProvider _auditLogStorageProvider;
        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;

        public ClientSaftAuditLogRepository(AuditLogStorageProvider auditLogStorageProvider, DateTime fromDate, DateTime toDate)
        {
            if (auditLogStorageProvider == null)
            {
                throw new ArgumentNullException(nameof(auditLogStorageProvider));
            }
            this._auditLogStorageProvider = auditLogStorageProvider;
            this._fromDate = fromDate;
            this._toDate = toDate;
        }

        /// <summary>
        /// The iterator is lazy, so storage is queried only when enumeration starts and again on
        /// every new enumeration. This is what lets BaseSaftGenerator re-read the log and skip
        /// entries it already pushed.
        /// </summary>
        public IEnumerable<AuditLogEntry> GetAuditLog()
        {
            foreach (var entry in _auditLogStorageProvider.GetAuditLog(_fromDate, _toDate))
            {
                yield return entry;
            }
        }
    }
}
