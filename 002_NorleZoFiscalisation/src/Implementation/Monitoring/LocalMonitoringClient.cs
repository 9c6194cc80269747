/*
 * Queues a monitoring log event for upload instead of sending it directly. The event is checked
 * for credentials and a terminal id, then mapped to a LogEventDto stamped with the current UTC
 * time and marked as coming from the desktop client. It is serialised to JSON in that terminal's
 * local temp upload directory, and the file is registered with the CloudService together with key,
 * secret and license. The CloudService given to the constructor supplies both the directory and
 * the upload queue.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared.Model.Monitoring;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Constants;

namespace NorleZo.Fiscalisation.Implementation.Monitoring
{
	public class LocalMonitoringClient : IMonitoringClient
	{
		private readonly CloudService _cloudService;

		public LocalMonitoringClient(CloudService cloudService)
		{
			if (cloudService == null) throw new ArgumentNullException(nameof(cloudService));
			_cloudService = cloudService;
		}

		public void SaveLogEvent(LogEventParameter logEventParameter)
		{
			if (logEventParameter == null) throw new ArgumentNullException(nameof(logEventParameter));
			// A blank or whitespace-only key or secret is rejected here, before any file is
			// written.
			if (string.IsNullOrWhiteSpace(logEventParameter.ApiKey)) throw new ArgumentNullException(nameof(logEventParameter.ApiKey));
			if (string.IsNullOrWhiteSpace(logEventParameter.ApiSecret)) throw new ArgumentNullException(nameof(logEventParameter.ApiSecret));
			// Guid.Empty is rejected because the terminal id picks the upload directory and the
			// upload owner.
			if (logEventParameter.Terminalid == Guid.Empty) throw new ArgumentException(nameof(logEventParameter.Terminalid));

			Guid terminalId = logEventParameter.Terminalid;

			var requestBody = new LogEventDto
			{
				CreatedAt = DateTimeOffset.UtcNow,
				CreatedByUser = logEventParameter.ApiKey,
				CreatedFrom = CreatedSources.DesktopClient,
				LogGroup = logEventParameter.LogGroup,
				LogLevel = logEventParameter.LogLevel,
				LogMessage = logEventParameter.LogMessage,
				LogType = logEventParameter.LogType,
				Terminalid = terminalId,
				TriggerSource = logEventParameter.TriggerSource,
				Version = logEventParameter.Version
			};


			// The "L" marker and a local-time stamp with five fractional-second digits go into the
			// file name.
			var uploadFile = string.Format(CloudStoreConstants.FS_FUNCTIONCALL_FILE_NAME_FORMAT, "L", DateTime.Now.ToString("yyyyMMddHHmmssfffff"));
			var uploadFullPath = Path.Combine(_cloudService.GetLocalClientTempUploadDirectory(logEventParameter.Terminalid), uploadFile);

			// The JSON is fully on disk before AddNewFile is given its path.
			FileOperation.WriteAllTextWithoutBuffering(uploadFullPath, JsonConvert.SerializeObject(requestBody));
			_cloudService.AddNewFile(terminalId, logEventParameter.ApiKey, logEventParameter.ApiSecret, logEventParameter.License, uploadFullPath);
		}
	}
}
