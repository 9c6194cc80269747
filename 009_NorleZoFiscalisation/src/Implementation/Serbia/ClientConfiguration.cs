/*
 * Serbian fiscal configuration holding a cloud-archive flag, the VdcUrl string and the
 * DoNotUseVSdc switch; encryption, cloud update and sensitive-data removal do nothing here.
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
            // Intentionaly empty
        }

        /// <summary>
        /// Returns false without reading the old configuration, even when it is null, so no earlier
        /// Serbian value carries over.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
    }
}
