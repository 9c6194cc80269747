using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft;

/// <summary>
/// LogEntryType → SAF-T event code mapping (Table 6 of the FAF-2008 spec).
///
/// We delegate to NorwayValidation.EventCodeMapping so there is a single
/// source of truth. Any code not covered by that mapping is reported by the
/// SAF-T converter as "13999 Other events".
/// </summary>
public static class NorwayEventMapping
{
    public const string OtherEventCode = "13999";

    /// <summary>
    /// This exposes the same dictionary instance as the validation mapping, so both always agree.
    /// </summary>
    public static IReadOnlyDictionary<NorleZo.Fiscalisation.Model.AuditLog.LogEntryType, string> Map
        => NorwayValidation.EventCodeMapping;

    /// <summary>
    /// Any log entry type absent from the shared mapping falls back to the other-events code rather
    /// than throwing.
    /// </summary>
    public static string GetSaftEventCode(NorleZo.Fiscalisation.Model.AuditLog.LogEntryType logEntryType)
        => NorwayValidation.EventCodeMapping.TryGetValue(logEntryType, out var code) ? code : OtherEventCode;
}
