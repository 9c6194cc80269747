/*
 * Extends the taxonomy store configuration with one settable cloud base URL string.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class TaxonomyCloudStoreConfigruation : TaxonomyStoreConfiguration
    {
        /// <summary>
        /// Stays null unless set, since nothing here assigns a default.
        /// </summary>
        public string CloudBaseUrl { get; set; }
    }
}
