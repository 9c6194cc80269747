/*
 * Audit log storage on DataStorage in which non-purgable logs require a signature and purgable
 * ones do not. An algorithm is never mandatory, and URL encoding is off.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Canada.TechnicalEventLog;

public class AuditLogStore : DataStorage<AuditLogEntry>
{
    public AuditLogStore(IStreamProvider streamProvider, ILogger logger, bool purgable) : base(streamProvider, logger)
    {
        Purgable = purgable;
    }

    public bool Purgable { get; }

    /// <inheritdoc />
    public override bool AlgorithmMandatory => false;

    /// <inheritdoc />
    public override bool SignatureMandatory => !Purgable;

    /// <inheritdoc />
    public override bool UrlEncode => false;
}
