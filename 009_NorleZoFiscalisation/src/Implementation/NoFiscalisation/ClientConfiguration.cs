using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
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
        public FiscalCountry FiscalCountry => FiscalCountry.NoFiscalisation;

        /// <summary>
        /// No settings exist here, so encrypting, clearing and preserving have nothing to act on.
        /// </summary>
        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }

        /// <summary>
        /// The earlier configuration is ignored whatever its type, and null is not rejected.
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
