using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using RestSharp;

namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// A client's cloud storage (archives, uploads, licence tokens) through the fiscal cloud API.
    /// Stored files are addressed as storage/{clientId}/{accessLicenseId}/...; licence tokens are
    /// kept in the client's storage path as "&lt;licence&gt;.tkn" files.
    /// </summary>
    public class CloudClient : IDisposable
    {
        private readonly ILogger _logger;
        private readonly string _clientStoragePath;
        private readonly ProxyConfiguration _proxyConfiguration;
        private readonly CloudConnector _connector;

        public CloudClient(ILogger logger, string clientStoragePath, ProxyConfiguration proxyConfiguration = null)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _clientStoragePath = clientStoragePath;
            _proxyConfiguration = proxyConfiguration;
            _connector = new CloudConnector(logger, nameof(CloudClient), proxyConfiguration);
        }

        public void Authenticate(string cloudApiKey, string cloudApiSecret)
        {
            _connector.Authenticate(cloudApiKey, cloudApiSecret);
        }

        public void SignOut()
        {
            _connector.SignOut();
        }

        /// <summary>
        /// The licence token of an access licence of the client; empty when the client has none.
        /// The token is kept in the client's storage path.
        /// </summary>
        public string RequestLicenseToken(Guid uniqueClientId, string accessLicenseId)
        {
            var token = _connector.Get<string>($"licensing/token/{uniqueClientId}/{accessLicenseId}") ?? string.Empty;
            if (!string.IsNullOrEmpty(_clientStoragePath) && !string.IsNullOrEmpty(token))
            {
                Directory.CreateDirectory(_clientStoragePath);
                File.WriteAllText(Path.Combine(_clientStoragePath, accessLicenseId + ".tkn"),
                    JsonConvert.SerializeObject(new CloudTokenFile { AccessLicenseId = accessLicenseId, SasToken = token }));
            }

            return token;
        }

        public int GetCurrentDayArchiveCount(string cloudApiKey, string cloudApiSecret, Guid uniqueClientId, string accessLicenseId)
        {
            _connector.Authenticate(cloudApiKey, cloudApiSecret);
            return _connector.Get<int>($"storage/{uniqueClientId}/{accessLicenseId}/archives/count",
                new Parameter("date", DateTime.Today.ToString("yyyy-MM-dd"), ParameterType.QueryString));
        }

        /// <summary>
        /// Download addresses of the archives stored between the dates.
        /// </summary>
        public List<string> GetArchiveDownloadUrls(string cloudApiKey, string cloudApiSecret, Guid uniqueClientId, string accessLicenseId, DateTime fromDate, DateTime tillDate)
        {
            _connector.Authenticate(cloudApiKey, cloudApiSecret);
            return _connector.Get<List<string>>($"storage/{uniqueClientId}/{accessLicenseId}/archives",
                new Parameter("fromDate", fromDate.ToString("O"), ParameterType.QueryString),
                new Parameter("tillDate", tillDate.ToString("O"), ParameterType.QueryString)) ?? new List<string>();
        }

        /// <summary>
        /// Downloads a file from a (signed) address into the folder; returns the file's path.
        /// </summary>
        public string DownloadWithSasUrl(string sasUrl, string destinationFolder)
        {
            var uri = new Uri(sasUrl);
            var client = new RestClient(uri.GetLeftPart(UriPartial.Authority));
            if (_proxyConfiguration != null && !string.IsNullOrEmpty(_proxyConfiguration.Address))
            {
                client.Proxy = ProxyConfiguration.GetWebProxy(_proxyConfiguration);
            }

            var response = client.Execute(new RestRequest(uri.PathAndQuery, Method.GET));
            if (!response.IsSuccessful)
            {
                throw new HttpRequestException($"Download of '{uri.AbsolutePath}' failed: {(int)response.StatusCode} {response.ErrorMessage}", response.ErrorException);
            }

            var destinationFile = Path.Combine(destinationFolder, Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath)));
            File.WriteAllBytes(destinationFile, response.RawBytes ?? Array.Empty<byte>());
            return destinationFile;
        }

        /// <summary>
        /// A stream to write a file into; the file is uploaded to the container of the client's
        /// storage when the stream is closed.
        /// </summary>
        public Stream GetDataUploadStream(string cloudApiKey, string cloudApiSecret, Guid uniqueClientId, string accessLicenseId, string container, string fileName)
        {
            _connector.Authenticate(cloudApiKey, cloudApiSecret);
            return new UploadStream(this, $"storage/{uniqueClientId}/{accessLicenseId}/{container}/{fileName}");
        }

        /// <summary>
        /// Uploads a file to the client's storage of an access licence.
        /// </summary>
        public void UploadFile(string cloudApiKey, string cloudApiSecret, Guid uniqueClientId, string accessLicenseId, string filePath)
        {
            _connector.Authenticate(cloudApiKey, cloudApiSecret);
            _Upload($"storage/{uniqueClientId}/{accessLicenseId}/{Path.GetFileName(filePath)}", File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// The last NorleZo receipt id (base62) kept in the client's cloud backup.
        /// </summary>
        public string GetUniqueReceiptId(CloudClientSettings cloudClientSettings)
        {
            if (cloudClientSettings == null)
            {
                throw new ArgumentNullException(nameof(cloudClientSettings));
            }

            _connector.Authenticate(cloudClientSettings.AccessKey, cloudClientSettings.AccessSecret);
            return _connector.Get<string>($"storage/{cloudClientSettings.UniqueClientId}/{cloudClientSettings.AccessLicenseId}/uniqueReceiptId");
        }

        public void Dispose()
        {
            _connector.Dispose();
        }

        private void _Upload(string url, byte[] content)
        {
            _connector.RestRequest(Method.PUT, url, null, (request, client) =>
            {
                request.AddParameter("application/octet-stream", content, ParameterType.RequestBody);
                return client.Execute(request);
            });
        }

        private sealed class UploadStream : MemoryStream
        {
            private readonly CloudClient _cloudClient;
            private readonly string _url;
            private bool _uploaded;

            public UploadStream(CloudClient cloudClient, string url)
            {
                _cloudClient = cloudClient;
                _url = url;
            }

            public override void Close()
            {
                if (!_uploaded)
                {
                    _uploaded = true;
                    _cloudClient._Upload(_url, ToArray());
                }

                base.Close();
            }
        }
    }
}
