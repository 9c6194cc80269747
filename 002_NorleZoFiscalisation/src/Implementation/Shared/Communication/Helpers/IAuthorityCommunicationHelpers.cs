using System;
using System.Threading.Tasks;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Helpers
{
    /// <summary>
    /// Licence look-up of the local authority communication storage (AuthorityCommunicationLicensingHelper).
    /// </summary>
    internal interface IAuthorityCommunicationLicensingHelper
    {
        string GetCloudArchiveLicense(Guid uniqueClientId, Guid licenseConsumerId, string licenseKey);
    }

    /// <summary>
    /// Cloud upload of the local authority communication storage (AuthorityCommunicationCloudServiceHelper).
    /// </summary>
    internal interface IAuthorityCommunicationCloudServiceHelper
    {
        Task AddNewFile(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret, string accessLicense, string temporaryFilename);

        string GetLocalClientTempUploadDirectory(Guid uniqueClientId);

        bool IsCloudServiceInitialized();
    }
}
