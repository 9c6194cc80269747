namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// What a folder sent to the archive upload holds.
    /// </summary>
    public enum UploadFolderType
    {
        Normal,
        ExportDirectory,
        Backup
    }

    /// <summary>
    /// A folder or file to upload to the cloud archive.
    /// </summary>
    public class UploadInfo
    {
        public UploadFolderType Type { get; set; }

        /// <summary>
        /// Path of the folder or file.
        /// </summary>
        public string Entity { get; set; }

        /// <summary>
        /// Include the subfolders of a folder.
        /// </summary>
        public bool Recursive { get; set; }

        /// <summary>
        /// Name of the folder the files go under in the archive.
        /// </summary>
        public string Container { get; set; }
    }
}
