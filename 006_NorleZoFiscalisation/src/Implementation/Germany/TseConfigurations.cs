namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Base class for taxonomy store configurations.
    /// </summary>
    /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationValidationBase" />
    public class TaxonomyStoreConfiguration : Configuration.ConfigurationValidationBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether to compress taxonomy file before storing.
        /// </summary>
        /// <value>Whether to compress taxonomy file.</value>
        public bool Compress { get; set; }
    }

    /// <summary>
    /// Taxonomy file store configuration.
    /// NOT USED ANYMORE.
    /// </summary>
    /// <seealso cref="NorleZo.Fiscalisation.Implementation.Germany.TaxonomyStoreConfiguration" />
    public class TaxonomyFileStoreConfiguration : TaxonomyStoreConfiguration
    {
        /// <summary>
        /// Gets or sets the local store path for taxonomy.
        /// </summary>
        /// <value>The local store path for taxonomy.</value>
        public string LocalStorePath { get; set; }
    }

    /// <summary>
    /// Taxonomy cloud store configuration.
    /// </summary>
    /// <seealso cref="TaxonomyStoreConfiguration" />
    public class TaxonomyCloudStoreConfiguration : TaxonomyStoreConfiguration
    {
    }
}
