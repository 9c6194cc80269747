using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Public members

        /// <summary>
        ///     Fiscal country. To determine which driver should be used.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Hungary;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// Kept as given, with no check here on its form.
        /// </summary>
        public string WebServiceUrl { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
           /// <summary>
           /// Ignores the earlier configuration, so a new Hungarian setup starts only from its own
           /// values.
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
        #endregion
    }
}
