namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.FileStorage
{
    /// <summary>
    /// Extensions of the local authority communication files ({timestamp}_{guid}{extension}; one dot only, as the
    /// file name parser and the upload switch compare Path.GetExtension). A done zip is the sent zip moved on.
    /// </summary>
    public static class FiscalStatusFileExtension
    {
        public const string SentZip = ".zip";

        public const string DoneZip = SentZip;

        public const string DoneJson = ".json";

        public const string Delete = ".del";

        public const string Journal = ".jour";
    }

    /// <summary>
    /// Type suffixes of the authority communication files uploaded to the cloud archive.
    /// </summary>
    public static class FiscalStatusCloudFileExtension
    {
        public const string Acqueue = "acqueue";

        public const string Acdata = "acdata";

        public const string Acdone = "acdone";

        public const string Acdeleted = "acdeleted";

        public const string Acjour = "acjour";
    }
}
