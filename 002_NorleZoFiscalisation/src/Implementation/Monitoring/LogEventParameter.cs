/*
 * Carries one monitoring log event to LocalMonitoringClient, which requires ApiKey, ApiSecret and
 * a non-empty Terminalid, copies the log fields into its DTO, passes License to the upload, and
 * never reads CreatedByUser.
 */
using System;
using NorleZo.Cloud.Shared.Model.Monitoring;

namespace NorleZo.Fiscalisation.Implementation.Monitoring
{
	public class LogEventParameter
	{
		public Guid Terminalid { get; set; }
		public LogGroups LogGroup { get; set; }
		public LogTypes LogType { get; set; }
		public LogLevels LogLevel { get; set; }
		public TriggerSources TriggerSource { get; set; }
		public Version Version { get; set; }
		public string LogMessage { get; set; }
		public string CreatedByUser { get; set; }
		public string License { get; set; }
		public string ApiKey { get; set; }
		public string ApiSecret { get; set; }
	}
}
