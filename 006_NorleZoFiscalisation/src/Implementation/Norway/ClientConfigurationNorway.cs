/*
 * Supplies the Norway fiscal configuration. It is fixed to FiscalCountry.Norway, has a settable
 * CloudArchive flag, and implements its configuration hooks as no-ops: it exposes no secured
 * fields, encrypts nothing, updates nothing in the cloud and removes no data.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using System;

namespace NorleZo.Fiscalisation.Implementation.Norway
{
    /// <inheritdoc />
    public class ClientConfigurationNorway : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <inheritdoc />
        public FiscalCountry FiscalCountry => FiscalCountry.Norway;

        /// <inheritdoc />
        public bool CloudArchive { get; set; }

        /// <inheritdoc />
        public SecuredFields? GetSecuredFields()
        {
            // Returns null rather than an empty object, so callers receive no secured fields at
            // all.
            return null;
        }

        /// <inheritdoc />
        public void Encrypt(Guid uniqueClientId)
        { }

        /// <inheritdoc />
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Always reports that nothing from the old configuration was preserved; the argument
            // is never read.
            return false;
        }

        /// <inheritdoc />
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        { }

        /// <inheritdoc />
        public void RemoveSensitiveData()
        { }
    }
}
