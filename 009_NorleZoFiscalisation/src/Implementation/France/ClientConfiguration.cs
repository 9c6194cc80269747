using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// Client configuration container, which will distinguish what type of configuration is it and what implementation should be used
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Public members

        /// <summary>
        /// Fiscal country. To determine which driver should be used.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.France;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// Certificate details are stored as given and never cleared by RemoveSensitiveData.
        /// </summary>
        public string CertificateNumber { get; set; }

        public string CertifiedVersions { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Nothing from an earlier French setup is kept.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
        #endregion
    }
}
