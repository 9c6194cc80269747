/*
 * Shared constants: the upload state file name, the accepted date range, a file-name regex
 * together with its capture group name, and the start and stop strings for the cloud message
 * queue.
 */
using System;

namespace NorleZo.Fiscalisation.Constants
{
    public class CommonConstants
    {
        public const string DOCUMENT_UPLOAD_STATE_FILE_NAME = "LastProcessedUploadFile.txt";


        internal static readonly DateTime MinDate = new DateTime(2000, 1, 1);
        internal static readonly DateTime MaxDate = new DateTime(2199, 12, 31);

        internal const string RegexValueKey = "value";
        /// <summary>
        /// Allows an optional directory part ending in a slash or backslash, then captures the
        /// leading digits before the first underscore in the group named by RegexValueKey. Example:
        /// "dir/42_x.json" captures 42.
        /// </summary>
        internal const string DocumentEndOfDayNumberFilesRx = @"^(?:(?:.*(?:\/|\\))|)(?:(?<value>\d+?)_.*)\.\S+$";

        public const string CloudMessageQueueStart = "START";
        public const string CloudMessageQueueStop = "STOP";
    }
}
