/*
 * Holds one log event: the numeric id, terminal, group, type and level, its creating and trigger
 * sources, version, message, the creation and receipt times, and the user. Version is a
 * System.Version, the type GetSqlCompareValue turns into sortable text.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public class LogEventDto
    {
        public int Id { get; set; }

        public Guid Terminalid { get; set; }

        public LogGroups LogGroup { get; set; }

        public LogTypes LogType { get; set; }

        public LogLevels LogLevel { get; set; }

        public CreatedSources CreatedFrom { get; set; }

        public TriggerSources TriggerSource { get; set; }

        public Version Version { get; set; }

        public string LogMessage { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public DateTimeOffset ReceivedAt { get; set; }
        
        public string CreatedByUser { get; set; }
    }
}
