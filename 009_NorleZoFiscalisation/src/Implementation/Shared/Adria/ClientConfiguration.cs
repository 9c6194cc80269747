/*
 * Abstract base shared by the Croatian and Slovenian configurations: subclasses supply only the
 * fiscal country, while the cloud-archive flag and the empty interface methods live here.
 */
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Shared.Adria
{
    public abstract class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public abstract FiscalCountry FiscalCountry { get; }

        public bool CloudArchive { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Not virtual, so subclasses cannot change it; it returns false without reading the old
        /// configuration, even when null.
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
