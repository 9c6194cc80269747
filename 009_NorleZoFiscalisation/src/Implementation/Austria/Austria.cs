/*
 * Holds the Austrian client configuration: an AES key, a list of sign device drivers each with its
 * own parameter list, a string-keyed map of last activation times, FON credentials and cloud
 * flags. When a new configuration replaces an old one, PreserveValues carries the AES key and the
 * activation map over from the old object. RemoveSensitiveData blanks only the three FON fields,
 * while Encrypt and UpdateCloudConfiguration do nothing.
 */
using System;
using System.Collections.Generic;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public class ClientConfigurationAustria : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Austria; }
        }

        public string AesKey
        {
            get;
            set;
        }

        public bool CloudAutomaticYearReceipt { get; set; } = false;

        // sign device drivers and corresponding parameters used for client
        public List<SignDeviceConfiguration> SignDeviceConfiguration
        {
            get;
            set;
        } = new List<SignDeviceConfiguration>();

        // tells last time a sign device was activated
        public Dictionary<string, DateTime?> SignDeviceActivated
        {
            get;
            set;
        } = new Dictionary<string, DateTime?>();


        public string FonMemberId
        {
            get;
            set;
        }

        public string FonUserId
        {
            get;
            set;
        }

        public string FonPin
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
            // no sensitive data
        }

        public void RemoveSensitiveData()
        {
            // The fields are set to empty strings rather than null; AesKey and the activation map
            // are left untouched.
            FonMemberId = string.Empty;
            FonUserId = string.Empty;
            FonPin = string.Empty;
        }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            if (oldConfiguration == null)
                throw new ArgumentNullException("oldConfiguration");

            // A configuration of another country's type gives null here, so nothing is copied and
            // no error is raised.
            ClientConfigurationAustria old = oldConfiguration as ClientConfigurationAustria;
            if (old != null)
            {
                AesKey = old.AesKey;
                // This assigns the same dictionary reference, so the new and old configurations
                // share one activation map from here on.
                SignDeviceActivated = old.SignDeviceActivated;
            }

            // Returns false on every path, including when values were copied.
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
           // no data to update in the cloud
        }
    }


    /// <summary>
    /// Used to configure a type of sign device.
    /// </summary>
    public class SignDeviceConfiguration
    {        
        public SignDeviceDriver SignDeviceDriver
        {
            get;
            set;
        }

        public virtual List<ConfigurationParameter> SignDeviceParameter
        {
            get;
            set;
        } = new List<ConfigurationParameter>();

    }
}
