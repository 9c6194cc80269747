/*
 * Configures the generic data storage for audit log entries. Algorithm and signature are optional,
 * values are URL-encoded, and ascending record times are enforced unless the constructor says
 * otherwise.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Storage.AuditLog
{
  public class AuditLogStore : DataStorage<AuditLogEntry>
  {
    public AuditLogStore(IStreamProvider dataStreamProvider, ILogger logger, bool ensureRecordDateTimeAscending = true)
      : base(dataStreamProvider, logger)
    {
      EnsureRecordDateTimeAscending = ensureRecordDateTimeAscending;
    }

    public override bool AlgorithmMandatory
    {
      get
      {
        return false;
      }
    }

    public override bool SignatureMandatory
    {
      get
      {
        return false;
      }
    }

    public override bool UrlEncode
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Fixed at construction and defaulting to true; the getter has no setter.
    /// </summary>
    public override bool EnsureRecordDateTimeAscending { get;}
  }
}
