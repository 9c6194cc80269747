/*
 * Abstract base whose subclasses supply only the FiscalCountry; this class adds a cloud-archive
 * flag. The encryption, sensitive-data removal and cloud-update hooks do nothing. They are not
 * virtual, so subclasses cannot override them.
 */
using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Shared.Adria
{
    public abstract class ClientConfigurationAdria : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public abstract FiscalCountry FiscalCountry { get; }

        public bool CloudArchive { get; set; }

        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Keeps nothing from an earlier configuration, even when it is null.
            return false;
        }

        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        public void RemoveSensitiveData()
        {

        }
    }
}
