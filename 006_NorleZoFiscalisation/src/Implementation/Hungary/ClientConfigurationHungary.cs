using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Hungary;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// configuration for the hungarian fiscalisation
    /// </summary>
    public class ClientConfigurationHungary : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// country
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Hungary;

        /// <summary>
        /// should be a copy of the Document should be stored in the cloud archive
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// url of fiscalisation service
        /// </summary>
        public string WebServiceUrl { get; set; }

        /// <inheritdoc />
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <inheritdoc />
        public void RemoveSensitiveData()
        {
        }

        /// <inheritdoc />
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Always false, so no value from the old configuration is ever carried over when this
            // one replaces it.
            return false;
        }

        /// <inheritdoc />
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        /// <inheritdoc />
        public SecuredFields? GetSecuredFields()
        {
            // Hungary has no secured fields to hide, so callers get null rather than an empty set.
            return null;
        }
    }
}
