/*
 * Forwards the upload and temp-directory calls to a CloudService given at construction, exposing
 * them through IAuthorityCommunicationCloudServiceHelper.
 */
using System;
using System.Threading.Tasks;
using NorleZo.Fiscalisation.Cloud;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Helpers
{
    /// <summary>
    /// Wrapper around CloudService static methods, allowing mocking in unit tests.
    /// </summary>
    internal class AuthorityCommunicationCloudServiceHelper : IAuthorityCommunicationCloudServiceHelper
    {
        private CloudService _cloudService;

        internal AuthorityCommunicationCloudServiceHelper(CloudService cloudService)
        {
            _cloudService = cloudService ?? throw new ArgumentNullException(nameof(cloudService));
        }

        public Task AddNewFile(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret, string accessLicense, string temporaryFilename)
        {
            // Returns the service's task without awaiting it, so any failure surfaces at the
            // caller's await.
            return _cloudService.AddNewFile(uniqueClientId, cloudApiKey, cloudApiSecret, accessLicense, temporaryFilename);
        }

        public string GetLocalClientTempUploadDirectory(Guid uniqueClientId)
        {
            return _cloudService.GetLocalClientTempUploadDirectory(uniqueClientId);
        }

        public bool IsCloudServiceInitialized()
        {
            // The constructor rejects null, so this returns true for any instance it created.
            return _cloudService != null;
        }
    }
}
