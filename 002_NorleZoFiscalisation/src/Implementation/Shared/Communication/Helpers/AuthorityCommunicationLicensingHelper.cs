/*
 * Looks up a client's access licenses and returns the cloud archive one, if present.
 */
using System;
using System.Linq;
using NorleZo.Common.Licensing;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Helpers
{
    /// <summary>
    /// Wrapper around ClientLicensing static methods, allowing mocking in unit tests.
    /// </summary>
    internal class AuthorityCommunicationLicensingHelper : IAuthorityCommunicationLicensingHelper
    {
        public string GetCloudArchiveLicense(Guid uniqueClientId, Guid licenseConsumerId, string licenseKey)
        {
            var licenses = ClientLicensing.GetClientLicenseAccessLicenses(uniqueClientId, licenseConsumerId, licenseKey);
            if (licenses == null)
            {
                return null;
            }

            // Takes the first license string that starts with "CloudArchive". It returns null when
            // none matches or when the licensing call returns null.
            return licenses.FirstOrDefault(w => w.StartsWith("CloudArchive"));
        }
    }
}
