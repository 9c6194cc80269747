using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.FileStorage
{
    /// <summary>
    /// Centralized definition of authority communication folder names used by local file storage.
    /// </summary>
    public static class FiscalStatusFolderNames
    {
        /// <summary>
        /// Folder used for queued consignments.
        /// </summary>
        public const string Queue = "queue";

        /// <summary>
        /// Folder used for consignments sent to Tax Authority.
        /// </summary>
        public const string Sent = "sent";

        /// <summary>
        /// Folder used for fully handled consignments.
        /// </summary>
        public const string Done = "done";

        /// <summary>
        /// Folder used for consignments which have been marked as deleted.
        /// </summary>
        public const string Deleted = "deleted";

        /// <summary>
        /// Folder used for journal files.
        /// </summary>
        public const string Journal = "jour";

        /// <summary>
        /// Centralized base folder name for all authority communication related files.
        /// </summary>
        public const string BaseFolder = "authcom";

        /// <summary>
        /// Returns the base queue folder.
        /// </summary>
        public static string QueueFolder() => Queue;

        /// <summary>
        /// Returns the base sent folder.
        /// </summary>
        public static string SentFolder() => Sent;

        /// <summary>
        /// Returns the base deleted folder.
        /// </summary>
        public static string DeletedFolder() => Deleted;

        /// <summary>
        /// Returns the done folder including the year subfolder.
        /// </summary>
        public static string DoneFolder(string year) => Path.Combine(Done, year);

        /// <summary>
        /// Returns the journal folder including the year subfolder.
        /// </summary>
        public static string JournalFolder(string year) => Path.Combine(Journal, year);
    }
}
