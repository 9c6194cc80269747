using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Austria;

        /// <summary>
        /// Carried over from an earlier Austrian configuration by PreserveValues.
        /// </summary>
        public string AesKey { get; set; }

        /// <summary>
        ///     The FON member ID of the user about to be logged in
        /// </summary>
        public string FonMemberId { get; set; }

        /// <summary>
        ///     The FON user ID of the user about to be logged in
        /// </summary>
        public string FonUserId { get; set; }

        /// <summary>
        ///     The FON user pin of the user about to be logged in
        /// </summary>
        public string FonPin { get; set; }

        #region Receipt

        /// <summary>
        ///     Defines how the fiscal records should be stored.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        ///     Defines whether the cloud receipts will be sent in automatic mode(basically completely transparent to the
        ///     user)
        ///     Available only for new fiscal request(NEW)
        /// </summary>
        public bool CloudAutomaticYearReceipt { get; set; } = false;

        #endregion
        #region Sign Device
        /// <summary>
        /// Starts as an empty list, so callers can add devices without a null check.
        /// </summary>
        public List<SignDeviceConfiguration> SignDeviceConfiguration { get; set; } = new List<SignDeviceConfiguration>();

        /// <summary>
        ///     Dictionary which holds information which sign devices are activated and when the activation date is
        /// </summary>
        public Dictionary<string, DateTime?> SignDeviceActivated { get; set; } = new Dictionary<string, DateTime?>();

        #endregion

        public void Encrypt(Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Clears the FON login credentials to empty strings rather than null; the AES key and
            // sign device data are kept.
            FonMemberId = string.Empty;
            FonUserId = string.Empty;
            FonPin = string.Empty;
        }
           /// <summary>
           /// Throws ArgumentNullException when no earlier configuration is given.
           /// </summary>
           public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Additional preservation only if we are already registered
            if (oldConfiguration == null) throw new ArgumentNullException("oldConfiguration");

            // Only an Austrian configuration carries these values; any other type leaves the new
            // values untouched.
            var austrianConfiguration = oldConfiguration as ClientConfiguration;
            if (austrianConfiguration != null)
            {
                // The old AES key replaces whatever the new configuration holds, including a null
                // one.
                AesKey = austrianConfiguration.AesKey;
                // The old dictionary instance itself is taken over, so activation dates set
                // earlier stay in effect after reconfiguration.
                SignDeviceActivated = austrianConfiguration.SignDeviceActivated;
            }
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }
    }
}
