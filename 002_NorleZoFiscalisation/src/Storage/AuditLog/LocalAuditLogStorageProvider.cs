/*
 * Keeps audit log entries in per-year files named audit.<year>.log inside an auditlog folder under
 * the storage base path. Adding picks the file from the entry's record year and appends through
 * the base class. Reading walks every year in the requested range, filters each existing file by
 * date, and stamps the client id onto the results. The last entry is read only from the current
 * year's file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Storage.AuditLog
{
  public class LocalAuditLogStorageProvider : AuditLogStorageProvider
  {
    /// <summary>
    /// Not written to the files; it is copied onto every entry that GetAuditLog returns.
    /// </summary>
    private readonly Guid _uniqueClientId;
    private readonly string _storageBasePath;

    [Obsolete("Will be removed with next version, use call without cloud secrets.")]
    public LocalAuditLogStorageProvider(string storageBasePath, String cloudApiKey, String cloudApiSecret, Guid uniqueClientId, ILogger logger)
      : base(logger)
    {
      _uniqueClientId = uniqueClientId;
      _storageBasePath = storageBasePath;
    }

    public LocalAuditLogStorageProvider(Guid uniqueClientId, ILogger logger, string storageBasePath)
      : base(logger)
    {
      _uniqueClientId = uniqueClientId;
      _storageBasePath = storageBasePath;
    }

    // AuditLog functions

    public override String AddAuditLog(AuditLogEntry auditLogEntry, bool ensureRecordDateTimeAscending)
    {
      if (auditLogEntry == null)
      {
        throw new ArgumentNullException("auditLogEntry");
      }

      // Entries must arrive unsigned; a non-empty Signature is refused before anything is written.
      if (!String.IsNullOrEmpty(auditLogEntry.Signature))
      {
        throw new ArgumentException("It is not allowed to set signature when adding audit log.");
      }

      return _AddAuditLog(auditLogEntry, ensureRecordDateTimeAscending);
    }

    public override List<AuditLogEntry> GetAuditLog(DateTime? fromDate, DateTime? tillDate)
    {
      List<AuditLogEntry> result = new List<AuditLogEntry>();

      // A missing bound falls back to the current year, so with neither date given only this
      // year's file is read.
      int yearStart = fromDate.HasValue ? fromDate.Value.Year : DateTime.Now.Year;
      int yearEnd = tillDate.HasValue ? tillDate.Value.Year : DateTime.Now.Year;

      // A till year before the from year is clamped, so only the from year's file is read.
      if (yearEnd < yearStart)
      {
        yearEnd = yearStart;
      }

      for (int i = yearStart; i <= yearEnd; i++)
      {
        // Years with no file are skipped instead of failing the whole query.
        if (File.Exists(_GetAuditLogFile(i)))
        {
          // Only the first and last years use the caller's bounds: with fromDate in year N and
          // tillDate in year N+2, year N runs from fromDate to 31 December, N+1 covers the whole
          // year, and N+2 runs from 1 January to tillDate.
          DateTime fromDateInternal = fromDate.HasValue && fromDate.Value.Year == i ? fromDate.Value : new DateTime(i, 1, 1);
          DateTime tillDateInternal = tillDate.HasValue && tillDate.Value.Year == i ? tillDate.Value : new DateTime(i, 12, 31);

          AuditLogStore auditLogStore = new AuditLogStore(new FileStreamProvider(_GetAuditLogFile(i), false), Logger);

          result.AddRange(auditLogStore.FetchByDate(fromDateInternal, tillDateInternal));
        }
      }

      result.ForEach(ale => ale.UniqueClientId = _uniqueClientId);

      return result;
    }

    public override AuditLogEntry GetLastAuditLogEntry()
    {
      // Only the current year's file is read, so once the year changes, entries from earlier years
      // are not found here.
      AuditLogStore auditLogStore = new AuditLogStore(new FileStreamProvider(_GetAuditLogFile(DateTime.Now), true), Logger);

      return auditLogStore.FetchLast(0);
    }

    private String _GetAuditLogPath()
    {
      return Path.Combine(_storageBasePath, "auditlog");
    }

    /// <summary>
    /// Both overloads must produce the same file name, because writes use the DateTime form and
    /// reads use the year form.
    /// </summary>
    private String _GetAuditLogFile(DateTime auditDateTime)
    {
      return Path.Combine(_GetAuditLogPath(), $"audit.{auditDateTime:yyyy}.log");
    }

    private String _GetAuditLogFile(Int32 year)
    {
      return Path.Combine(_GetAuditLogPath(), $"audit.{year}.log");
    }

    private String _AddAuditLog(AuditLogEntry auditLogEntry, bool ensureRecordDateTimeAscending)
    {
      if (auditLogEntry == null)
      {
        throw new ArgumentNullException("auditLogEntry");
      }

      if (!String.IsNullOrEmpty(auditLogEntry.Signature))
      {
        throw new ArgumentException("It is not allowed to set signature when adding audit log.");
      }

      // Creates the auditlog folder if it is missing, before the year file is opened.
      Directory.CreateDirectory(_GetAuditLogPath());

      // The file is chosen by RecordDateTime, not by the current time, so a back-dated entry goes
      // into the file for its own year.
      return _GetAuditLogData(new FileStreamProvider(_GetAuditLogFile(auditLogEntry.RecordDateTime), true), auditLogEntry, ensureRecordDateTimeAscending);
    }
  }
}
