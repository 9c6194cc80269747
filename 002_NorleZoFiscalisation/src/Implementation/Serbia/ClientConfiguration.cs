/*
 * Holds the Serbian fiscal client settings (a CloudArchive flag, a VdcUrl and a DoNotUseVSdc flag)
 * with the country fixed to Serbia; Encrypt, PreserveValues and RemoveSensitiveData have empty
 * bodies, so no setting changes through them.
 */
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Serbia;

        public bool CloudArchive { get; set; }


        public string VdcUrl { get; set; }

        public bool DoNotUseVSdc { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
        }

        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
