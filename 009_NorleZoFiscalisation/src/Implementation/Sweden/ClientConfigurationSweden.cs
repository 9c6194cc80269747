/*
 * Provides the Swedish implementation configuration: a cloud-archive flag, the central control
 * unit settings, and fixed names for that unit's provisioning parameters. Every interface member
 * for encryption, preserving old values, cloud update and removing sensitive data does nothing or
 * returns false.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using System;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public class ClientConfigurationSweden : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Fixed parameter names for the control unit's provisioning user, password and application
        /// package.
        /// </summary>
        public const string AxenaCentralControlUnit_ControlUnitProvUser = "CCUProvUser";
        public const string AxenaCentralControlUnit_ControlUnitProvPassword = "CCUProvPassword";
        public const string AxenaCentralControlUnit_ControlUnitApplicationPackage = "CCUAppPackage";

        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Sweden; }
        }

        /// <summary>
        /// Cloud Archive enabled.
        /// </summary>
        public bool CloudArchive { get; set; }
        public ControlUnitConfiguration CentralControlUnit { get; set; }

        /// <summary>
        /// Does nothing, so FiscalClient.Encrypt reaches this method and returns with no Swedish
        /// value changed.
        /// </summary>
        public void Encrypt(Guid uniqueClientId)
        {
        }

        /// <summary>
        /// Returns false whatever old configuration is passed in, and copies nothing from it.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
