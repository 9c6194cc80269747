/*
 * Taxonomy store settings, extended with a base address for cloud storage.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class TaxonomyCloudStoreConfigruation : TaxonomyStoreConfiguration
    {
        public string CloudBaseUrl { get; set; }
    }
}
