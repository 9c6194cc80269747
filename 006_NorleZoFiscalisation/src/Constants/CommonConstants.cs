using System;

namespace NorleZo.Fiscalisation.Constants
{
    /// <summary>
    /// This class contains constants which are relevant throughout the entire shared assembly.
    /// </summary>
    public class CommonConstants
    {
        public const string DOCUMENT_UPLOAD_STATE_FILE_NAME = "LastProcessedUploadFile.txt";

        /// <summary>
        /// Minumum date supported (inclusive)
        /// </summary>
        internal static readonly DateTime MinDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// Maximum date supported
        /// </summary>
        internal static readonly DateTime MaxDate = new DateTime(2199, 12, 31);

        /// <summary>
        /// Name of the capture group in DocumentEndOfDayNumberFilesRx.
        /// </summary>
        internal const string RegexValueKey = "value";

        /// <summary>
        /// Provide match pattern for document end-of-day number json file
        /// </summary>
        internal const string DocumentEndOfDayNumberFilesRx = @"^(?:(?:.*(?:\/|\\))|)(?:(?<value>\d+?)_.*)\.\S+$";

        /// <summary>
        /// Queue message used to start periodic uploads
        /// </summary>
        public const string CloudMessageQueueStart = "START";

        /// <summary>
        /// Queue message used to stop periodic uploads
        /// </summary>
        public const string CloudMessageQueueStop = "STOP";

        /// <summary>
        /// Function for uploading AC files to the first tier on the cloud after an interval of time
        /// </summary>
        public const string FunctionAuthorityCommunicationUpload = "UploadACFile";
    }
}
