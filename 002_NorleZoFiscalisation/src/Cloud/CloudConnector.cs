/*
 * Sends authenticated JSON REST calls to the fiscal cloud on behalf of one client. Authenticate
 * must come first: it stores the key and secret and proves them with a GET to "authentication",
 * and every later request is built by _CreateRequest, which refuses to run without them. Each call
 * creates a fresh RestClient carrying basic authentication and the optional proxy. It adds the
 * access-user header, the shared AdditionalParameters and the call's own parameters, and passes
 * the response through _CheckResponse. The typed methods then read the response content as JSON,
 * and an empty content gives default(TResult).
 */
using System.Net;
using System.Security;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using RestSharp;
using RestSharp.Authenticators;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// REST access to the vendor's fiscal cloud (<see cref="NorleZoCloudUrl.FiscalCloudServiceUrl"/>)
    /// with a client's cloud API key and secret (HTTP basic authentication). Rejected credentials
    /// (401/403) raise a <see cref="SecurityException"/>; other failures an
    /// <see cref="HttpRequestException"/>.
    /// </summary>
    public class CloudConnector : ICloudConnector, IDisposable
    {
        private readonly ILogger _logger;
        private readonly string _accessUserId;
        private readonly ProxyConfiguration _proxyConfiguration;
        /// <summary>
        /// Key and secret make up the only mutable state: Authenticate sets them, and SignOut and
        /// Dispose clear them to null, which IsAuthenticated reads as signed out.
        /// </summary>
        private string _cloudApiKey;
        private string _cloudApiSecret;

        /// <param name="logger">The logger.</param>
        /// <param name="accessUserId">Name of the caller, sent along for the cloud's access log.</param>
        /// <param name="proxyConfiguration">Optional web proxy.</param>
        public CloudConnector(ILogger logger, string accessUserId, ProxyConfiguration proxyConfiguration = null)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _accessUserId = accessUserId;
            _proxyConfiguration = proxyConfiguration;
        }

        /// <summary>
        /// Parameters added to every request (e.g. a test flag).
        /// </summary>
        public List<Parameter> AdditionalParameters { get; } = new List<Parameter>();

        public bool IsAuthenticated => !string.IsNullOrEmpty(_cloudApiKey) && !string.IsNullOrEmpty(_cloudApiSecret);

        /// <summary>
        /// Checks the credentials with the cloud and keeps them for the following calls.
        /// </summary>
        /// <exception cref="SecurityException">The cloud refused the credentials.</exception>
        public void Authenticate(string cloudApiKey, string cloudApiSecret)
        {
            if (string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret))
            {
                throw new SecurityException("Cloud api key and secret must be set.");
            }

            // The credentials are stored before the check call because _CreateClient and
            // _CreateRequest read them from these fields; without this order the check request
            // would be refused as unauthenticated.
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;
            try
            {
                _Execute(Method.GET, "authentication", null, null);
            }
            catch
            {
                // A refused or failed check clears the credentials again, so IsAuthenticated stays
                // false and later calls throw SecurityException instead of retrying with the
                // rejected pair.
                SignOut();
                throw;
            }
        }

        public void SignOut()
        {
            _cloudApiKey = null;
            _cloudApiSecret = null;
        }

        public TResult Get<TResult>(string url, params Parameter[] parameters)
        {
            return _Deserialize<TResult>(_Execute(Method.GET, url, null, parameters));
        }

        /// <summary>
        /// True when the resource exists; a missing one (404) or a failure throws.
        /// </summary>
        public TResult Head<TResult>(string url, params Parameter[] parameters)
        {
            var response = _Execute(Method.HEAD, url, null, parameters);
            // _Execute throws on every unsuccessful response, so this line runs only after a
            // success; a bool result is then true, and any other TResult gets its default, for
            // example 0 for int.
            return typeof(TResult) == typeof(bool) ? (TResult)(object)response.IsSuccessful : default(TResult);
        }

        public TResult Post<TResult>(string url, object body, params Parameter[] parameters)
        {
            return _Deserialize<TResult>(_Execute(Method.POST, url, body, parameters));
        }

        TReturnType ICloudConnector.Post<TReturnType>(string url, object? body)
        {
            // The interface form has no parameter list and forwards with an empty one, so only
            // AdditionalParameters are sent.
            return Post<TReturnType>(url, body);
        }

        public TResult Put<TResult>(string url, object body, params Parameter[] parameters)
        {
            return _Deserialize<TResult>(_Execute(Method.PUT, url, body, parameters));
        }

        public void Put(string url, object body, params Parameter[] parameters)
        {
            _Execute(Method.PUT, url, body, parameters);
        }

        public TResult Patch<TResult>(string url, object body = null, params Parameter[] parameters)
        {
            return _Deserialize<TResult>(_Execute(Method.PATCH, url, body, parameters));
        }

        public void Patch(string url, object body = null, params Parameter[] parameters)
        {
            _Execute(Method.PATCH, url, body, parameters);
        }

        public TResult Delete<TResult>(string url, object body = null, params Parameter[] parameters)
        {
            return _Deserialize<TResult>(_Execute(Method.DELETE, url, body, parameters));
        }

        public void Delete(string url, object body = null, params Parameter[] parameters)
        {
            _Execute(Method.DELETE, url, body, parameters);
        }

        /// <summary>
        /// Builds the authenticated request and lets the caller execute it (e.g. a buffered cloud
        /// function call); failures are handled as for the other calls.
        /// </summary>
        public IRestResponse RestRequest(Method method, string url, object body, Func<IRestRequest, IRestClient, IRestResponse> execute, params Parameter[] parameters)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            var client = _CreateClient();
            // a cloud function call carries its body as JSON text already (CloudFunctionCall.Body): sent as it is
            var request = _CreateRequest(method, url, body is string ? null : body, parameters);
            if (body is string json && json.Length > 0)
            {
                request.AddParameter("application/json", json, ParameterType.RequestBody);
            }

            // The caller's delegate performs the actual execution, for example with a method
            // chosen per call. The response is still checked afterwards, so a 401 or 403 raises
            // SecurityException and any other failure raises HttpRequestException.
            var response = execute(request, client);
            _CheckResponse(method, url, response);
            return response;
        }

        /// <summary>
        /// Downloads a file; false with the status code when the cloud answers with an error.
        /// </summary>
        public (bool, HttpStatusCode) GetDownloadFileWithStatusCode(string url, string destinationFile)
        {
            var client = _CreateClient();
            var request = _CreateRequest(Method.GET, url, null, null);
            // This path does not go through _CheckResponse: only 401/403 throw, any other failure
            // is returned as (false, status) without logging, and a success with no raw bytes
            // writes an empty file.
            var response = client.Execute(request);
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new SecurityException($"Cloud refused access to '{url}'.");
            }

            if (!response.IsSuccessful)
            {
                return (false, response.StatusCode);
            }

            File.WriteAllBytes(destinationFile, response.RawBytes ?? Array.Empty<byte>());
            return (true, response.StatusCode);
        }

        public void Dispose()
        {
            // Disposing only forgets the credentials, because each call creates and drops its own
            // RestClient and the connector keeps nothing else open.
            SignOut();
        }

        private RestClient _CreateClient()
        {
            var client = new RestClient(NorleZoCloudUrl.FiscalCloudServiceUrl);
            // A proxy configuration with an empty address counts as none.
            if (_proxyConfiguration != null && !string.IsNullOrEmpty(_proxyConfiguration.Address))
            {
                client.Proxy = ProxyConfiguration.GetWebProxy(_proxyConfiguration);
            }

            if (IsAuthenticated)
            {
                // _CreateRequest throws unless IsAuthenticated, so every request that is actually
                // sent carries basic authentication.
                client.Authenticator = new HttpBasicAuthenticator(_cloudApiKey, _cloudApiSecret);
            }

            return client;
        }

        private RestRequest _CreateRequest(Method method, string url, object body, Parameter[] parameters)
        {
            if (!IsAuthenticated)
            {
                throw new SecurityException("Not authenticated to the cloud: call Authenticate first.");
            }

            var request = new RestRequest(url, method, DataFormat.Json);
            if (!string.IsNullOrEmpty(_accessUserId))
            {
                request.AddHeader("X-Access-User", _accessUserId);
            }

            // AdditionalParameters are added before the call's own parameters; a null parameter
            // array counts as empty.
            foreach (var parameter in AdditionalParameters.Concat(parameters ?? Array.Empty<Parameter>()))
            {
                request.AddParameter(parameter);
            }

            if (body != null)
            {
                // The body is serialized with Newtonsoft.Json and sent as the raw request body. A
                // null body sends none, as for GET and HEAD.
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }

            return request;
        }

        private IRestResponse _Execute(Method method, string url, object body, Parameter[] parameters)
        {
            var client = _CreateClient();
            var response = client.Execute(_CreateRequest(method, url, body, parameters));
            _CheckResponse(method, url, response);
            return response;
        }

        private void _CheckResponse(Method method, string url, IRestResponse response)
        {
            // A refused access is reported as SecurityException, separate from other failures, so
            // callers can drop credentials instead of retrying.
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                _logger.LogWarning("Cloud refused {Method} '{Url}' with {StatusCode}.", method, url, response.StatusCode);
                throw new SecurityException($"Cloud refused access to '{url}'.");
            }

            if (!response.IsSuccessful)
            {
                _logger.LogError(response.ErrorException, "Cloud call {Method} '{Url}' failed: {StatusCode} {Content}", method, url, (int)response.StatusCode, response.ErrorMessage ?? response.Content);
                // StatusCode 0 means no HTTP answer arrived, for example a connection error; the
                // exception then carries no status code. The message takes the transport error
                // text first and falls back to the response body.
                throw new HttpRequestException($"Cloud call {method} '{url}' failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}", response.ErrorException, response.StatusCode == 0 ? null : response.StatusCode);
            }
        }

        private static TResult _Deserialize<TResult>(IRestResponse response)
        {
            // An empty body, as after a 204 or a bodyless PUT, yields default(TResult) instead of
            // a deserialization error.
            return string.IsNullOrEmpty(response.Content) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(response.Content);
        }
    }
}
