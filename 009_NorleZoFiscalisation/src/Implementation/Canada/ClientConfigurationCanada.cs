using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Holds the Canadian client settings. Nothing is treated as sensitive, and the hooks are
    /// no-ops.
    /// </summary>
    public class ClientConfigurationCanada : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Canada; }
        }

        public string ActivitySubSector { get; set; }

        public string CertificateNumber
        {
            get;
            set;
        }

        public bool IsCertification
        {
            get;
            set;
        }

        public bool CloudArchive
        {
            get;
            set;
        }

        public void Encrypt(Guid uniqueClientId)
        {
            // we dont have sensitive data here, no need to encrypt
        }

        /// <summary>
        /// Returning false means no old values were kept.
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
