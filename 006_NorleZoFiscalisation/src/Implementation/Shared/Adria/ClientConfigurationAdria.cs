/*
 * Base settings shared by the Adria countries. Each derived class names its country, and the
 * cloud-archive flag is the only stored value. Encryption, cloud update and data removal do
 * nothing, PreserveValues returns false and GetSecuredFields returns null.
 */
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Adria
{
    public abstract class ClientConfigurationAdria : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public bool CloudArchive { get; set; }

        public abstract FiscalCountry FiscalCountry { get; }

        public void Encrypt(Guid uniqueClientId) { }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration) => false;

        public void UpdateCloudConfiguration(Guid uniqueClientId, NorleZo.Common.ICloudConnector connector) { }

        public void RemoveSensitiveData() { }

        public SecuredFields GetSecuredFields()
        {
            return null;
        }
    }
}
