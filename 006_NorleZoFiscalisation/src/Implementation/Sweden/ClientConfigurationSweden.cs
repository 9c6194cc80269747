/*
 * Swedish client configuration holding a cloud-archive flag and an optional central control unit
 * with its driver parameters. RemoveSensitiveData prepares the object for display by dropping the
 * provisioning parameters. The other interface members here do nothing or return false or null.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Cloud.Shared;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Sweden;

public class ClientConfigurationSweden : Configuration.ConfigurationValidationBase, Configuration.IFiscalImplementationConfiguration
{
    public FiscalCountry FiscalCountry => FiscalCountry.Sweden;

    public bool CloudArchive { get; set; }


    /// <summary>
    /// Modul synchronisiert Kassenidentifikation (KU-ID) f‹r Zentrale-Kassenabrechnung - Application Package (CCU)
    /// </summary>
    public ControlUnitConfiguration? CentralControlUnit { get; set; }
    

    /// <summary>
    /// Parameter names treated as sensitive; RemoveSensitiveData filters out parameters with
    /// exactly these names.
    /// </summary>
    public const string AxenaCentralControlUnit_ControlUnitProvUser = "CCUProvUser";
    public const string AxenaCentralControlUnit_ControlUnitProvPassword = "CCUProvPassword";
    public const string AxenaCentralControlUnit_ControlUnitApplicationPackage = "CCUAppPackage";

    public void Encrypt(Guid uniqueClientId)
    {
    }

    /// <param name="oldConfiguration">For preserving initial values</param>
    /// <returns>returns true if properties where preserved</returns>
    public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
    {
        // Always reports that no values were carried over from the old configuration.
        return false;
    }

    public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
    {
    }

    /// <summary>
    /// Used for displaying configuration to the user
    /// </summary>
    public void RemoveSensitiveData()
    {
        // Only the AxenaCentralControlUnit driver has parameters stripped; other drivers keep
        // their full parameter list.
        if (CentralControlUnit != null && CentralControlUnit.ControlUnitDriver == ControlUnitDriver.AxenaCentralControlUnit)
        {
            // Replaces the list on this instance, so the removed credentials are gone from this
            // object afterwards. Call it only on an object meant for display.
            CentralControlUnit.ControlUnitParameter = CentralControlUnit.ControlUnitParameter.Where(w => w.ParameterName != AxenaCentralControlUnit_ControlUnitProvUser).Where(w => w.ParameterName != AxenaCentralControlUnit_ControlUnitProvPassword).Where(w => w.ParameterName != AxenaCentralControlUnit_ControlUnitApplicationPackage).ToList();
        }
    }

    public SecuredFields? GetSecuredFields()
    {
        return null;
    }
}
