using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Italy;

/// <summary>
/// Client configuration for Italy
/// </summary>
public class ClientConfigurationItaly : ConfigurationValidationBase, IFiscalImplementationConfiguration
{
    /// <summary>
    /// Always Italy; this client configuration cannot be assigned to another country.
    /// </summary>
    public FiscalCountry FiscalCountry { get { return FiscalCountry.Italy; } }


    /// <summary>
    /// Indicates whether the client should upload Z-Reports to the CloudArchive
    /// </summary>
    public bool CloudArchive { get; set; }

    /// <summary>
    /// Only FiscalisationTypeItaly.Printer passes client validation in ItalianFiscalProperties; any
    /// other value yields an error.
    /// </summary>
    public FiscalisationTypeItaly FiscalisationTypeItaly { get; set; }

    /// <summary>
    /// Gets or sets the printer configuration.
    /// </summary>
    /// <value>The printer configuration.</value>
    public NorleZo.Fiscalisation.Implementation.Italy.Printer.PrinterConfiguration PrinterConfiguration { get; set; }


    public void Encrypt(Guid uniqueClientId)
    {
    }

    public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
    {
        // Returning false means no values from an older configuration are ever carried over into
        // this one.
        return false;
    }

    public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
    {
    }

    public void RemoveSensitiveData()
    {
    }

    public SecuredFields? GetSecuredFields()
    {
        // No fields of this configuration are declared as secured.
        return null;
    }
}
