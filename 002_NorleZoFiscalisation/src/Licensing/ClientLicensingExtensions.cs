using System;

using NorleZo.Fiscalisation.Configuration;
using NorleZo.Common.Licensing;

namespace NorleZo.Fiscalisation.Licensing;

/// <summary>
/// Fiscal client extensions for licensing.
/// </summary>
public static class ClientLicensingExtensions
{
    /// <summary>
    /// Determines whether the client has a specific access license.
    /// </summary>
    /// <param name="fiscalClient">The fiscal client.</param>
    /// <param name="accessLicenseId">The access license identifier.</param>
    /// <returns>
    /// <c>true</c> if the client has the specific license; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown when any of the methods parameters is null.
    /// </exception>
    public static bool HasAccessLicense(this FiscalClient fiscalClient, string accessLicenseId)
    {
        // Both arguments are checked before the licensing lookup, so an invalid call never reaches
        // it.
        if (fiscalClient == null)
        {
            throw new ArgumentNullException(nameof(fiscalClient));
        }

        // An empty identifier counts as missing and throws instead of returning false.
        if (string.IsNullOrEmpty(accessLicenseId))
        {
            throw new ArgumentNullException(nameof(accessLicenseId));
        }

        var accessLicenses = ClientLicensing.GetClientLicenseAccessLicenses(fiscalClient.UniqueClientId, fiscalClient.LicenseConsumerId, fiscalClient.LicenseKey);

        // A null access license list means no license, not an error.
        if (accessLicenses == null)
        {
            return false;
        }

        // Check if the license is in the list at all
        return accessLicenses.Exists(e => e == accessLicenseId);
    }

    /// <summary>
    /// Determines whether the client has a specific license.
    /// </summary>
    /// <param name="fiscalClient">The fiscal client.</param>
    /// <param name="licenseId">The license identifier.</param>
    /// <returns>
    /// <c>true</c> if the client has the specific license; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown when any of the methods parameters is null.
    /// </exception>
    public static bool HasLicense(this FiscalClient fiscalClient, string licenseId)
    {
        if (fiscalClient == null)
        {
            throw new ArgumentNullException(nameof(fiscalClient));
        }

        // An empty identifier throws, the same rule as in HasAccessLicense.
        if (string.IsNullOrEmpty(licenseId))
        {
            throw new ArgumentNullException(nameof(licenseId));
        }

        // No token gives no claim: no license, as in HasAccessLicense.
        var claim = ClientLicensing.GetClientLicenseClaim(fiscalClient.UniqueClientId, fiscalClient.LicenseConsumerId, fiscalClient.LicenseKey);

        // Comparison is ordinal and case-sensitive; a license that appears more than once still
        // just returns true.
        return claim?.Licenses.Exists(e => e.LicenseId == licenseId) == true;
    }
}
