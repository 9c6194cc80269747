/*
 * Defines the storage contract for audit log entries and gives subclasses two helpers. One splits
 * a stored line into its date and content parts by position; the other appends an entry through a
 * new AuditLogStore over a supplied stream.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Storage.AuditLog
{
  public abstract class AuditLogStorageProvider
  {
    public abstract String AddAuditLog(AuditLogEntry auditLogEntry, bool ensureRecordDateTimeAscending);

    public abstract AuditLogEntry GetLastAuditLogEntry();

    public abstract List<AuditLogEntry> GetAuditLog(DateTime? fromDate, DateTime? tillDate);

    protected readonly ILogger Logger;

    protected AuditLogStorageProvider(ILogger logger)
    {
      Logger = logger;
    }

    public void GetAuditLogContent(String data, out String dateString, out String content)
    {
      // Fixed positions: the first 14 characters are the date, characters 14 to 17 are dropped,
      // and content starts at index 18; text shorter than 18 characters throws
      // ArgumentOutOfRangeException.
      dateString = data.Substring(0, 14);
      content = data.Substring(18);
    }

    protected String _GetAuditLogData(IStreamProvider streamProvider, AuditLogEntry auditLogEntry, bool ensureRecordDateTimeAscending)
    {
      // A new store is built for every call, so the ordering flag applies only to this one push.
      AuditLogStore auditLogStore = new AuditLogStore(streamProvider, Logger, ensureRecordDateTimeAscending);
      
      return auditLogStore.Push(auditLogEntry);
    }
  }
}
