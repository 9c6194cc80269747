/*
 * Swedish fiscal configuration holding a cloud-archive flag and a CentralControlUnit setting, plus
 * three public string constants named after that control unit; PreserveValues returns false and
 * the other interface methods do nothing.
 */
using NorleZo.Fiscalisation.Configuration;
namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Sweden;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// These are compile-time constants, so code in other assemblies embeds their values and
        /// must be rebuilt if one changes; nothing in this class reads them.
        /// </summary>
        public const string AxenaCentralControlUnit_ControlUnitProvUser = "CCUProvUser";
        public const string AxenaCentralControlUnit_ControlUnitProvPassword = "CCUProvPassword";
        public const string AxenaCentralControlUnit_ControlUnitApplicationPackage = "CCUAppPackage";

        public ControlUnitConfiguration CentralControlUnit { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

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
