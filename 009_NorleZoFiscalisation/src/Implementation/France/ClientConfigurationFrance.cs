using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// Holds the French client settings. None of them are treated as sensitive, so encrypting,
    /// preserving and cloud syncing all do nothing.
    /// </summary>
    public class ClientConfigurationFrance : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.France; }
        }

        public bool CloudArchive
        {
            get;
            set;
        }

        public string CertificateNumber
        {
            get;
            set;
        }

        public string CertifiedVersions
        {
            get;
            set;
        }

        /// <summary>
        /// Only stored here. Any effect on closing limits depends on the code that reads it.
        /// </summary>
        public bool Disable24HourClosingLimit
        {
            get;
            set;
        }

        public void Encrypt(Guid uniqueClientId)
        {
            // we dont have sensitive data here, no need to encrypt
        }

        /// <summary>
        /// Returning false means nothing was carried over from the old configuration.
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
