/*
 * Austrian client configuration together with the sign device entries it holds. Encrypt and
 * UpdateCloudConfiguration do nothing and GetSecuredFields returns null, so none of these fields
 * is encrypted or reported as secured by this class. RemoveSensitiveData and PreserveValues are
 * the only members that change stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public class ClientConfigurationAustria : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Get-only, so JSON cannot set it; the converter's switch is what ties this class to
        /// Austria.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Austria;
        public List<SignDeviceConfiguration> SignDeviceConfiguration { get; set; } = new List<SignDeviceConfiguration>();

        public Dictionary<string, DateTime?> SignDeviceActivated { get; set; } = new Dictionary<string, DateTime?>();

        public string AesKey { get; set; }

        public string FonMemberId { get; set; }

        public string FonUserId { get; set; }

        public string FonPin { get; set; }

        public bool CloudArchive { get; set; }

        public bool CloudAutomaticYearReceipt { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {
        }

        public void RemoveSensitiveData()
        {
            // Only the three Fon credentials are blanked; AesKey and the sign device data are left
            // as they are.
            FonMemberId = String.Empty;
            FonUserId = String.Empty;
            FonPin = String.Empty;
        }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            if (oldConfiguration == null)
            {
                throw new ArgumentNullException(nameof(oldConfiguration));
            }

            var old = oldConfiguration as ClientConfigurationAustria;
            if (old != null)
            {
                // AesKey and SignDeviceActivated are copied from the old configuration together.
                // For example, a new configuration with activations but an empty AesKey takes both
                // values from the old one, so its own activations are replaced.
                if (SignDeviceActivated == null || (SignDeviceActivated?.Count <= 0 || string.IsNullOrEmpty(AesKey)))
                {
                    AesKey = old.AesKey;
                    SignDeviceActivated = old.SignDeviceActivated;
                }
            }
            // Returns false on every path, including when values were copied.
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        public SecuredFields GetSecuredFields()
        {
            return null;
        }
    }

    /// <summary>
    /// Pairs a sign device driver with its name and value parameters.
    /// </summary>
    public class SignDeviceConfiguration
    {
        public SignDeviceDriver SignDeviceDriver { get; set; }
        public virtual List<ConfigurationParameter> SignDeviceParameter { get; set; } = new List<ConfigurationParameter>();
    }
}
