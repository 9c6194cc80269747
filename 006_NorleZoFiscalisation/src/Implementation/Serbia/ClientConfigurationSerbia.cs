/*
 * Holds the settings for the Serbian fiscal implementation: a cloud-archive flag, a VDC URL and a
 * DoNotUseVSdc flag, with the country fixed to Serbia. The encryption, cloud-update and
 * sensitive-data hooks do nothing, PreserveValues returns false and GetSecuredFields returns null.
 */
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    public class ClientConfigurationSerbia : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Serbia;

        public bool CloudArchive { get; set; }

        public string VdcUrl {  get; set; }
        public bool DoNotUseVSdc { get; set; }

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
