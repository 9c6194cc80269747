using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Configuration

        /// <summary>
        /// The configured fiscal country
        /// </summary>
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Austria; }
        }

        /// <summary>
        /// The aes key to encrypt fonmemberid, fonuserId and fonpin
        /// </summary>
        public string AesKey { get; set; }

        /// <summary>
        /// Completly optional: FonMemberId is a customer number/ID at the RKSV cloud providers. It needs to be a valid one for data access, but does not not necessarily be used for SignDevices.
        /// </summary>
        public string FonMemberId { get; set; }

        /// <summary>
        /// Everything related to the RKSV Cloud and can be omited for SignDevices. User or Customer Identifier
        /// </summary>
        public string FonUserId { get; set; }

        /// <summary>
        /// Everything related to the RKSV Cloud and can be omited for SignDevices. User password 
        /// </summary>
        public string FonPin { get; set; }

        /// <summary>
        /// Flag flat if client has the option to download (reporting mode) receipts
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// Flag if client has allowed yearly closing automatic
        /// </summary>
        public bool CloudAutomaticYearReceipt { get; set; } = false;
        #endregion

        #region IFiscalImplementationConfiguration

        public List<SignDeviceConfiguration> SignDeviceConfiguration { get; set; } = new List<SignDeviceConfiguration>();

        public Dictionary<string, DateTime?> SignDeviceActivated { get; set; } = new Dictionary<string, DateTime?>();

        #endregion

        /// <summary>
        /// Does nothing. Calling it leaves the Fon credentials unchanged.
        /// </summary>
        public void Encrypt(Guid uniqueClientId)
        {
            // do nothing 
        } 

        /// <summary>
        /// Sets the values to empty strings rather than null.
        /// </summary>
        public void RemoveSensitiveData()
        {
            FonMemberId = String.Empty;
            FonUserId = String.Empty;
            FonPin = String.Empty;
        }

        /// <summary>
        /// Carries over the AES key and activation times from a previous configuration of the same
        /// type; any other type is silently ignored. The dictionary is shared by reference rather
        /// than copied.
        /// </summary>
        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            if (oldConfiguration == null)
                throw new ArgumentNullException(nameof(oldConfiguration));

            var implementationConfiguration = oldConfiguration as ClientConfiguration;

            if (implementationConfiguration != null)
            {
                AesKey = implementationConfiguration.AesKey;
                SignDeviceActivated = implementationConfiguration.SignDeviceActivated;
            }
        }
    }
}
