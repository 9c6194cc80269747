/*
 * Holds the Hungarian client settings, a cloud-archive flag and a web service URL, and reports
 * Hungary as its country. The encryption, sensitive-data removal and cloud-update hooks do nothing
 * here.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// Client configuration for POS-HU-A
    /// </summary>
    public class ClientConfigurationHungary : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public FiscalCountry FiscalCountry => FiscalCountry.Hungary;

        public bool CloudArchive { get; set; }

        public string WebServiceUrl { get; set; }
        
        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public void Encrypt(Guid uniqueClientId)
        {
        }

        public void RemoveSensitiveData()
        {
        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Copies no value from the old configuration and always reports that nothing was
            // preserved. A null old configuration is accepted rather than rejected.
            return false;
        }

        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }
    }
}
