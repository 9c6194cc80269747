using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    /// <summary>
    /// Serbian settings. Values set here are never preserved across a configuration change, because
    /// PreserveValues returns false.
    /// </summary>
    public class ClientConfigurationSerbia : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public FiscalCountry FiscalCountry => FiscalCountry.Serbia;

        /// <summary>
        /// Indicates whether receipts are archived in the cloud.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// URL for vSDC server for Serbian fiscal service.
        /// </summary>
        public string VdcUrl { get; set; }

        /// <summary>
        /// Determines if the vSDC webservice should not be used for communication.
        /// </summary>
        public bool DoNotUseVSdc { get; set; }

        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            return false;
        }

        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {

        }

        /// <summary>
        /// This does nothing, and nothing is removed when cloud storage is used.
        /// </summary>
        public void RemoveSensitiveData()
        {

        }
    }
}
