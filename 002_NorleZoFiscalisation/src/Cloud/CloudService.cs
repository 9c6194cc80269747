using System.Collections.Concurrent;
using System.Security;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// Upload queue to the fiscal cloud. Files to send are written to a client's temporary upload
    /// folder (&lt;base&gt;/&lt;clientId&gt;/tempcloud) and handed over with
    /// <see cref="AddNewFile"/>: buffered cloud function calls ("F_..._FunctionCall.json") are
    /// executed, every other file is uploaded to the client's cloud storage of the given access
    /// licence. A sent file is deleted; a file that fails stays queued for the next run.
    /// </summary>
    public class CloudService : IDisposable
    {
        private const string TEMP_UPLOAD_FOLDER = "tempcloud";

        private readonly ILogger _logger;
        private readonly ConcurrentDictionary<Guid, (string CloudApiKey, string CloudApiSecret)> _credentials = new();
        private readonly ConcurrentDictionary<string, string> _fileLicenses = new();
        private readonly SemaphoreSlim _queueLock = new SemaphoreSlim(1, 1);

        public CloudService(ILogger logger, string basePath, bool startQueueProcessing = true, ProxyConfiguration proxyConfiguration = null)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (string.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException(nameof(basePath));
            }

            BasePath = basePath;
            ProxyConfiguration = proxyConfiguration;
            StopQueueProcessing = !startQueueProcessing;
        }

        public string BasePath { get; }

        public ProxyConfiguration ProxyConfiguration { get; }

        /// <summary>
        /// While set, files are only queued, not sent.
        /// </summary>
        public bool StopQueueProcessing { get; set; }

        /// <summary>
        /// Files that failed to send, by path, with their last error.
        /// </summary>
        public ConcurrentDictionary<string, FileException> LastFileExceptions { get; } = new();

        /// <summary>
        /// Number of files waiting in all clients' upload folders.
        /// </summary>
        public int QueuedFiles => Directory.Exists(BasePath)
            ? Directory.GetDirectories(BasePath)
                .Select(d => Path.Combine(d, TEMP_UPLOAD_FOLDER))
                .Where(Directory.Exists)
                .Sum(d => Directory.GetFiles(d).Count(f => Path.GetExtension(f) != ".tkn"))
            : 0;

        /// <summary>
        /// Raised when the cloud refuses a client's credentials.
        /// </summary>
        public event EventHandler<AuthenticationFailureEventArgs> AuthenticationFailure;

        /// <summary>
        /// Raised when a file can't be sent; the handler may ask to delete it.
        /// </summary>
        public event EventHandler<FileUploadFailureEventArgs> FileUploadFailure;

        public string GetLocalClientTempUploadDirectory(Guid uniqueClientId)
        {
            var path = Path.Combine(BasePath, uniqueClientId.ToString(), TEMP_UPLOAD_FOLDER);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Keeps the client's credentials for sending its queued files.
        /// </summary>
        public void SetCloudCredentials(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret)
        {
            if (string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret))
            {
                _credentials.TryRemove(uniqueClientId, out _);
                return;
            }

            _credentials[uniqueClientId] = (cloudApiKey, cloudApiSecret);
        }

        /// <summary>
        /// Queues a file of the client's upload folder and sends the client's queue.
        /// </summary>
        public Task AddNewFile(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret, string accessLicenseId, string filenamePath)
        {
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            if (string.IsNullOrEmpty(filenamePath))
            {
                throw new ArgumentNullException(nameof(filenamePath));
            }

            _fileLicenses[filenamePath] = accessLicenseId;
            SetCloudCredentials(uniqueClientId, cloudApiKey, cloudApiSecret);

            return StopQueueProcessing ? Task.CompletedTask : Task.Run(() => _ProcessClientQueue(uniqueClientId));
        }

        /// <summary>
        /// Sends the queues of all clients whose credentials are known.
        /// </summary>
        public void StartQueueProcessing()
        {
            if (StopQueueProcessing)
            {
                return;
            }

            foreach (var uniqueClientId in _credentials.Keys)
            {
                Task.Run(() => _ProcessClientQueue(uniqueClientId));
            }
        }

        public void Dispose()
        {
            _queueLock.Dispose();
        }

        private async Task _ProcessClientQueue(Guid uniqueClientId)
        {
            if (!_credentials.TryGetValue(uniqueClientId, out var credentials))
            {
                _logger.LogInformation("No cloud credentials for client {ClientId}, files stay queued.", uniqueClientId);
                return;
            }

            await _queueLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var folder = GetLocalClientTempUploadDirectory(uniqueClientId);
                // oldest first: function calls and receipt ids must reach the cloud in order
                foreach (var file in Directory.GetFiles(folder).Where(f => Path.GetExtension(f) != ".tkn").OrderBy(f => File.GetCreationTimeUtc(f)).ThenBy(f => f))
                {
                    if (StopQueueProcessing)
                    {
                        return;
                    }

                    try
                    {
                        _SendFile(uniqueClientId, credentials.CloudApiKey, credentials.CloudApiSecret, file);
                        _DeleteSent(file);
                        LastFileExceptions.TryRemove(file, out _);
                    }
                    catch (SecurityException e)
                    {
                        _logger.LogError(e, "Cloud refused credentials of client {ClientId}.", uniqueClientId);
                        _credentials.TryRemove(uniqueClientId, out _);
                        AuthenticationFailure?.Invoke(this, new AuthenticationFailureEventArgs { UniqueClientId = uniqueClientId, CloudApiKey = credentials.CloudApiKey, CloudApiSecret = credentials.CloudApiSecret });
                        return;
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Cannot send file '{File}' of client {ClientId} to cloud.", file, uniqueClientId);
                        LastFileExceptions[file] = new FileException { ClientId = uniqueClientId, FilenamePath = file, Exception = e, UtcDate = DateTime.UtcNow };
                        var failure = new FileUploadFailureEventArgs { ClientId = uniqueClientId, FilenamePath = file, Exception = e };
                        FileUploadFailure?.Invoke(this, failure);
                        if (failure.DeleteFile)
                        {
                            _DeleteSent(file);
                            LastFileExceptions.TryRemove(file, out _);
                        }
                    }
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        private void _SendFile(Guid uniqueClientId, string cloudApiKey, string cloudApiSecret, string file)
        {
            var fileName = Path.GetFileName(file);
            if (fileName.StartsWith("F_") && fileName.EndsWith("_FunctionCall.json"))
            {
                var functionCall = JsonConvert.DeserializeObject<CloudFunctionCall>(File.ReadAllText(file));
                using (var connector = new CloudConnector(_logger, nameof(CloudService), ProxyConfiguration))
                {
                    connector.Authenticate(cloudApiKey, cloudApiSecret);
                    connector.RestRequest(functionCall.Method, functionCall.FunctionRelativeUrl, functionCall.Body,
                        (request, client) => client.Execute(request, functionCall.Method), functionCall.RestSharpParameters);
                }

                return;
            }

            // a digital receipt's PDF ("R_<time>_<type>.data") is queued with its data file only
            if (!_fileLicenses.TryGetValue(file, out var accessLicenseId) && fileName.StartsWith("R_"))
            {
                var prefix = Path.Combine(Path.GetDirectoryName(file), string.Join("_", fileName.Split('_').Take(2)) + "_");
                accessLicenseId = _fileLicenses.FirstOrDefault(f => f.Key.StartsWith(prefix)).Value;
            }

            using (var cloudClient = new CloudClient(_logger, Path.Combine(BasePath, uniqueClientId.ToString()), ProxyConfiguration))
            {
                cloudClient.UploadFile(cloudApiKey, cloudApiSecret, uniqueClientId, string.IsNullOrEmpty(accessLicenseId) ? "NOT USED" : accessLicenseId, file);
            }
        }

        private void _DeleteSent(string file)
        {
            File.Delete(file);
            _fileLicenses.TryRemove(file, out _);
        }
    }
}
