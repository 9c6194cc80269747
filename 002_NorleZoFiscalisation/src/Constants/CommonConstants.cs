/*
 * Constants for data upload and the cloud message queue: the upload state file name, date bounds,
 * the regex group key with its file-name pattern, and the queue start and stop commands.
 */
using System;

namespace NorleZo.Fiscalisation.Constants
{
    public class CommonConstants
    {
        #region Data Upload
        public const string DOCUMENT_UPLOAD_STATE_FILE_NAME = "LastProcessedUploadFile.txt";
        internal static readonly DateTime MinDate = new DateTime(2000, 1, 1);
        internal static readonly DateTime MaxDate = new DateTime(2199, 12, 31);
        internal const string RegexValueKey = "value";
        /// <summary>
        /// Captures the digits that start a file name, after an optional folder path, into the
        /// group named by RegexValueKey; for example "in\12_day.csv" yields "12".
        /// </summary>
        internal const string DocumentEndOfDayNumberFilesRx = @"^(?:(?:.*(?:\/|\\))|)(?:(?<value>\d+?)_.*)\.\S+$";
        #endregion

        #region BlobQueue

        public const string CloudMessageQueueStart = "START";
        public const string CloudMessageQueueStop = "STOP";

        #endregion
    }
}
