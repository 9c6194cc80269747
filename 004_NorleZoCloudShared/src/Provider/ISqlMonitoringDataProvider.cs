/*
 * Persists monitoring logs: it saves an event, queries events with a total count returned through
 * out, and fetches unsent mail entries before marking an organisation's entries as sent at a
 * timestamp.
 */
using NorleZo.Cloud.Shared.Model.Monitoring;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared.Provider
{
    public interface ISqlMonitoringDataProvider
    {
        void SaveLogEvent(LogEventDto logEvent);
        List<LogEventDto> GetLogEvents(GetLogEventsParameter parameter, out int totalCount);
        List<UnsentEventMailEntry> GetUnsentEventMailEntries();
        void MarkEventMailEntriesAsSent(System.Guid organisationId, System.DateTimeOffset sentAt);
    }
}
