/*
 * Configuration for clients without fiscalisation. It reports the NoFiscalisation country, carries
 * no settings and has empty encryption, sensitive-data and cloud-update hooks.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
{
    public class ClientConfigurationNoFiscalisation: ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.NoFiscalisation;
        public void Encrypt(System.Guid uniqueClientId)
        {
        }

        public void RemoveSensitiveData()
        {
        }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Nothing is ever kept from an earlier configuration.
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, ICloudConnector connector)
        {
        }
    }
}
