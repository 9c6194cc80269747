/*
 * Keeps the chaining trail in local files through the DataStorage base class. After each
 * successful local push it may also copy the stored text to the cloud service. The upload happens
 * only when a cloud service is set, both credentials are non-empty, and the client holds a license
 * whose name starts with "CloudArchive". Otherwise the record stays local without any error.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain
{
    using Storage;

    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    using NorleZo.Common;
    using NorleZo.Common.IO;
    using Path = System.IO.Path;
    using NorleZo.Cloud.Shared;
    using Fiscalisation.Cloud;
    using Fiscalisation.Configuration;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Local Chainingtrail provider for issuing spanish fiscal data
    /// </summary>
    /// <remarks>
    /// <para> This is an extension of NorleZo.Fiscalisation.Storage.DataStorage and uses a file storage as a "database"</para>
    /// <para> Other implementation may write the data somewhere else</para>
    /// </remarks>
    public class LocalChainingTrail : DataStorage<ChainingTrailRecord>, IChainingTrailSpain
    {
        private const string DocumentDateFormat = "yyyyMMddHHmmssfff";

        private readonly string _subpathName;
        private readonly CloudService _cloudService;
        private string _cloudApiKey;
        private string _cloudApiSecret;
        private readonly Guid _uniqueClientId;
        private readonly Guid _licenseConsumerId;
        private readonly string _licenseKey;

        /// <summary>
        /// The client's id, license consumer id and license key are copied here and used on each
        /// upload for the license lookup. A null client throws a NullReferenceException when they
        /// are read.
        /// </summary>
        public LocalChainingTrail(ILogger logger, IStreamProvider streamProvider, string subpathName, FiscalClient client, CloudService cloudService, string cloudApiKey, string cloudApiSecret) : base(streamProvider, logger)
        {
            _subpathName = subpathName;

            _uniqueClientId = client.UniqueClientId;
            _licenseConsumerId = client.LicenseConsumerId;
            _licenseKey = client.LicenseKey;

            _cloudService = cloudService;
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;
        }

        public override bool AlgorithmMandatory => false;
        public override bool SignatureMandatory => false;
        public override bool UrlEncode => true;

        /// <summary>
        /// Gets the last ChainingTrailRecord from stored file(s)
        /// </summary>
        public ChainingTrailRecord FetchLast()
        {
            return FetchLast(0);
        }

        /// <summary>
        /// Pushes a new ChainingTrailRecord into the storage
        /// </summary>
        public void Push(ChainingTrailRecord newRecord)
        {
            // The upload gets the string returned by the base Push, not the record object.
            var data = base.Push(newRecord);

            UploadToCloud(data, newRecord.RecordDateTime);
        }

        private void UploadToCloud(string data, DateTime recordDateTime)
        {
            // The cloud service and credentials are checked on every push, so a credential change
            // through UpdateCloudCredentials applies from the next push.
            if (_cloudService != null && !string.IsNullOrEmpty(_cloudApiKey) && !string.IsNullOrEmpty(_cloudApiSecret))
            {
                var licenses = NorleZo.Common.Licensing.ClientLicensing.GetClientLicenseAccessLicenses(_uniqueClientId, _licenseConsumerId, _licenseKey);
                var selectedLicense = licenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

                // Only upload if permitted as Client
                if (!string.IsNullOrEmpty(selectedLicense))
                {
                    var documentDate = recordDateTime.ToString(DocumentDateFormat);
                    // For example, with subpath "till1" the name is U_ followed by the 17-digit
                    // record time, then _till1.dat.chainingtrail.
                    var newFileName = $"U_{documentDate}_{_subpathName}.dat.chainingtrail";

                    var uploadDir = _cloudService.GetLocalClientTempUploadDirectory(_uniqueClientId);
                    var testFilePath = Path.Combine(uploadDir, newFileName);

                    // The file is written into the client's temporary upload directory and then
                    // registered with the cloud service under the selected license.
                    FileOperation.WriteAllTextWithoutBuffering(testFilePath, data);

                    _cloudService.AddNewFile(_uniqueClientId, _cloudApiKey, _cloudApiSecret, selectedLicense, testFilePath);
                }
            }
        }

        /// <summary>
        /// Passing an empty key or secret turns off uploads for later pushes, while local storage
        /// goes on.
        /// </summary>
        public void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;
        }
    }
}
