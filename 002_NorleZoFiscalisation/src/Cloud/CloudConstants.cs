namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// Parts of the names of files queued for the cloud.
    /// </summary>
    public static class CloudConstants
    {
        /// <summary>
        /// Prefix of digital receipt uploads.
        /// </summary>
        public const string FS_UPLOADTYPE_DIGITALRECEIPT = "R";

        /// <summary>
        /// A digital receipt is uploaded as its data file and its PDF, which share the name up to
        /// this part.
        /// </summary>
        public const string FS_DIGITALRECEIPT_FILETYPE_DATA = "Data";

        public const string FS_DIGITALRECEIPT_FILETYPE_PDF = "Pdf";
    }
}
