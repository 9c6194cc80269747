using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Holds the Danish client settings. There is no sensitive data, so the lifecycle hooks are
    /// left empty.
    /// </summary>
    public class ClientConfigurationDenmark : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Denmark; }
        }

        public bool CloudArchive
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to false, so the date check stays on unless it is explicitly turned off.
        /// </summary>
        public bool DisableAuditLogDateCheck
        {
            get;
            set;
        } = false;

        public void Encrypt(Guid uniqueClientId)
        {
            // we dont have sensitive data here, no need to encrypt
        }

        /// <summary>
        /// Nothing is copied from the old configuration, and the result is always false.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
            // no need to move any data to the cloud for this country
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
