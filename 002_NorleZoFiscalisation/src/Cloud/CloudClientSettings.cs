namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// A client's access to its cloud storage: credentials and the access licence (e.g.
    /// "CloudArchive...") the storage belongs to.
    /// </summary>
    public class CloudClientSettings
    {
        public Guid UniqueClientId { get; set; }

        public string AccessKey { get; set; }

        public string AccessSecret { get; set; }

        public string AccessLicenseId { get; set; }
    }
}
