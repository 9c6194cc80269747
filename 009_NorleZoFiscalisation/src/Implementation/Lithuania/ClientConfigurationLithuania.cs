/*
 * Holds the Lithuanian client settings, a cloud-archive flag and a public key string, and reports
 * Lithuania as its country. The encryption, sensitive-data removal and cloud-update hooks are
 * empty.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public class ClientConfigurationLithuania : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public FiscalCountry FiscalCountry => FiscalCountry.Lithuania;

        public bool CloudArchive { get; set; }

        public string IekaPublicKey { get; set; }

        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Copies no value from the old configuration, whatever its type and even when it is
            // null, and always reports that nothing was preserved.
            return false;
        }

        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
