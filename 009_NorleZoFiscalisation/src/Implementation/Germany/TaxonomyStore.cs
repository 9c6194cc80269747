namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Settings shared by the local and cloud stores for taxonomy reports.
    /// </summary>
    public class TaxonomyStoreConfiguration: NorleZo.Fiscalisation.Configuration.ConfigurationValidationBase
    {
        /// <summary>
        /// Controls whether store data should be compressed before storage or not
        /// </summary>
        public bool Compress { get; set; }
    }

    /// <summary>
    /// The configuration required for local store 
    /// </summary>
    public class TaxonomyFileStoreConfiguration : TaxonomyStoreConfiguration
    {
        /// <summary>
        /// The folder used as local storage for taxonomy reports.
        /// </summary>
        public string LocalStorePath { get; set; }
    }

    /// <summary>
    /// This type adds nothing beyond Compress. It exists as a separate type for the cloud store
    /// setting.
    /// </summary>
    public class TaxonomyCloudStoreConfiguration : TaxonomyStoreConfiguration
    {

    }

}
