using NorleZo.Fiscalisation.Configuration;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// Settings for the French fiscal client. It has no sensitive data, so the encryption and
    /// sensitive-data members do nothing.
    /// </summary>
    public class ClientConfigurationFrance : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// The fiscal country of this configuration.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.France;

        /// <summary>
        /// If this configuration wants to be stored in the cloud archive.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// The invoice software number provided by the lawmakers
        /// </summary>
        public string CertificateNumber { get; set; }

        /// <summary>
        /// The version(s) of the invoice software certified by the lawmakers
        /// </summary>
        public string CertifiedVersions { get; set; }

        /// <summary>
        /// Disables the 24-hour limit to close periods without problems.
        /// </summary>
        public bool Disable24HourClosingLimit { get; set; }

        /// <summary>
        /// Will encrypt sensitive data before saving to database.
        /// </summary>
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <summary>
        /// Copies values, like current counter values or state from the old configuration, if existing.
        /// </summary>
        /// <param name="oldConfiguration">The old configuration, if existing.</param>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Always reports that no values were copied from the old configuration.
            return false;
        }

        /// <summary>
        /// Updates cloud configuration e.g. ERS code or secured sensitive data.
        /// </summary>
        /// <param name="uniqueClientId">The client's unique id.</param>
        /// <param name="connector">The cloud connector.</param>
        public void UpdateCloudConfiguration(Guid uniqueClientId, Common.ICloudConnector connector)
        {

        }

        /// <summary>
        /// Removes sensitive data from the configuration.
        /// </summary>
        public void RemoveSensitiveData()
        {

        }

        /// <summary>
        /// Returns secured fields.
        /// </summary>
        public SecuredFields GetSecuredFields() => null;
    }
}
