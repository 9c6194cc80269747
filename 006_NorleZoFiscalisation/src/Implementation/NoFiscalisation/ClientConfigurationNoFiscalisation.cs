using System;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation;

/// <summary>
/// Implementation for countries with no fiscal regulations. This class manages all country specific data.
/// It will derive from ConfigurationValidationBase and it will implement <see cref="IFiscalImplementationConfiguration"/>
/// </summary>
/// <seealso cref="IFiscalImplementationConfiguration" />
public class ClientConfigurationNoFiscalisation : ConfigurationValidationBase, IFiscalImplementationConfiguration
{
    /// <summary>
    /// Gets the fiscal country.
    /// </summary>
    /// <value>
    /// The fiscal country.
    /// </value>
    public FiscalCountry FiscalCountry
    {
        // Fixed value; this configuration always reports the no-fiscalisation country whatever its
        // other settings are.
        get { return FiscalCountry.NoFiscalisation; }
    }

    /// <summary>
    /// Plain settable flag; nothing in this class reads it.
    /// </summary>
    public bool CloudArchive { get; set; }

    /// <summary>
    /// This method encrypts sensitive data. The implementation must not save the certificate password in clear text. Therefor the password shall be encrypted by calling this method.
    /// </summary>
    /// <param name="uniqueClientId">The unique client identifier.</param>
    public void Encrypt(Guid uniqueClientId)
    {
    }
    /// <summary>
    /// This method will remove sensitive data from configuration. This information will be stored secure in the cloud.
    /// Implementations shall remove sensitive information and return.
    /// </summary>
    public void RemoveSensitiveData()
    {
    }

    /// <summary>
    /// Merges the fiscal configuration and preserves secrets where applicable (e.g. FiskalyKey)
    /// </summary>
    /// <param name="oldConfiguration">Old configuration instance.</param>
    public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
    {
        // Returns false after merging nothing, since this configuration holds no secrets that
        // would need carrying over from the old instance.
        return false;
    }

    /// <summary>
    /// Updates the cloud connector configuration.
    /// Only called when local settings are stored or deleted
    /// Implementations shall remove or add their local configuration from the cloud store from the connector and update it.
    /// </summary>
    /// <param name="uniqueClientId">The Fiscal clients identifier</param>
    /// <param name="connector">The cloud connector.</param>
    public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
    {
    }

    /// <inheritdoc />
    public SecuredFields? GetSecuredFields()
    {
        // There are no secured fields, so callers receive null instead of an empty object.
        return null;
    }
}
