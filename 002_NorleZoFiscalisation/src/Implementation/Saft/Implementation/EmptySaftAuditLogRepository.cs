/*
 * Audit log source with no entries; each call returns a new empty list, so PushAuditLogs pushes
 * nothing.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class EmptySaftAuditLogRepository : ISaftAuditLogRepository
    {
        public IEnumerable<AuditLogEntry> GetAuditLog()
        {
            return new List<AuditLogEntry>();
        }
    }
}
