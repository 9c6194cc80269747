/*
 * Describes the configuration parameters a client may supply for the AxenaCentralControlUnit
 * driver, each with caption, description, name and a required flag.
 */
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

public class AxenaDriverInfo : ControlUnitDriverInfo
{
    private List<ParameterInfo> _parameterInfos = new List<ParameterInfo>();

    public AxenaDriverInfo()
    {
        // All four entries are optional. The API key the module needs is not among them;
        // TrustedFiscalModuleSweden looks it up separately under
        // AxenaCentralControlUnit.ApiKeyParameterName.
        _parameterInfos = new List<ParameterInfo>
        {
            new ParameterInfo
            {
                Caption = "CCU Serial",
                Description = "The serial number of the ccu for this organization, at test systems it can be empty.",
                Required = false,
                Name = "CCUSerial"
            },
            new ParameterInfo
            {
                Caption = "CCU Provisioner User",
                Description = "The user to fetch the api key for the ccu provisioner",
                Required = false,
                Name = "CCUProvUser"
            },
            new ParameterInfo
            {
                Caption = "CCU Provisioner password",
                Description = "The password to fetch the api key for the ccu provisioner",
                Required = false,
                Name = "CCUProvPassword"
            },
            new ParameterInfo
            {
                Caption = "CCU Provisioner application package",
                Description = "The application package to fetch the api key for the ccu provisioner",
                Required = false,
                Name = "CCUAppPackage"
            }
        };
    }

    public override ControlUnitDriver ControlUnitDriver => ControlUnitDriver.AxenaCentralControlUnit;
    /// <summary>
    /// The same list instance is returned on every read, so a caller that edits it changes this
    /// descriptor.
    /// </summary>
    public override List<ParameterInfo> Parameters => _parameterInfos;
}
