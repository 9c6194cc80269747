/*
 * Wraps JSON REST calls to one service whose base URL is fixed at construction. Each call builds a
 * new RestClient with the optional timeout and proxy, and a request with the optional request-id
 * header and the given parameters. Execute serializes the body as JSON and deserializes the
 * response content into TResult. A failed response goes to the virtual ProcessResponseError pair.
 * The base version reads the service's error body as TErrorModel, logs the failure and throws
 * HttpRequestException. Subclasses can override CreateClient, CreateRequest or the error handling.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using RestSharp;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// JSON REST client for a service under a base URL; failed calls are turned into exceptions by
    /// <see cref="ProcessResponseError"/>, with the service's error body read as TErrorModel.
    /// </summary>
    public class RestServiceBasicClient<TErrorModel> : LoggingBase where TErrorModel : ApiErrorModel
    {
        private readonly string _baseUrl;
        private readonly ProxyConfiguration _proxyConfiguration;

        /// <summary>
        /// Header name under which every request sends a new request id; none when empty.
        /// </summary>
        public string RequestIdParameter { get; set; }

        /// <summary>
        /// Milliseconds; 0 keeps the library default.
        /// </summary>
        public int CommandTimeout { get; set; }

        /// <param name="commandTimeout">Milliseconds; 0 keeps the library default.</param>
        public RestServiceBasicClient(string baseUrl, ILogger logger, string logSource, int commandTimeout = 0, ProxyConfiguration proxyConfiguration = null)
            : base(logger, logSource)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            _baseUrl = baseUrl;
            // The timeout is taken only when positive: 0 or a negative value leaves the RestClient
            // timeout untouched.
            CommandTimeout = commandTimeout;
            _proxyConfiguration = proxyConfiguration;
        }

        public TResult Get<TResult>(string url, params Parameter[] parameters)
        {
            return Execute<TResult>(url, Method.GET, null, parameters);
        }

        public TResult Post<TResult>(string url, object body, params Parameter[] parameters)
        {
            return Execute<TResult>(url, Method.POST, body, parameters);
        }

        public void Post(string url, object body, params Parameter[] parameters)
        {
            Execute<object>(url, Method.POST, body, parameters);
        }

        public TResult Put<TResult>(string url, object body = null, params Parameter[] parameters)
        {
            return Execute<TResult>(url, Method.PUT, body, parameters);
        }

        public void Put(string url, object body, params Parameter[] parameters)
        {
            Execute<object>(url, Method.PUT, body, parameters);
        }

        public TResult Patch<TResult>(string url, object body, params Parameter[] parameters)
        {
            return Execute<TResult>(url, Method.PATCH, body, parameters);
        }

        public void Patch(string url, object body, params Parameter[] parameters)
        {
            Execute<object>(url, Method.PATCH, body, parameters);
        }

        public void Delete(string url, object body, params Parameter[] parameters)
        {
            Execute<object>(url, Method.DELETE, body, parameters);
        }

        /// <summary>
        /// Writes the body of a GET response to the stream (the stream is left open).
        /// </summary>
        public void GetDownloadStream(string url, Stream outputStream, params Parameter[] parameters)
        {
            var client = CreateClient();
            var request = CreateRequest(url, Method.GET, parameters);
            // The response body is copied into the caller's stream as it arrives instead of being
            // buffered in the response; the stream is neither rewound nor closed here.
            request.ResponseWriter = responseStream => responseStream.CopyTo(outputStream);
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                // A failure goes through the same virtual handler as Execute, so subclasses that
                // override it also cover downloads.
                ProcessResponseError((RestResponse<object>)(RestResponse)response);
            }
        }

        public TResult Delete<TResult>(string url, params Parameter[] parameters)
        {
            return Execute<TResult>(url, Method.DELETE, null, parameters);
        }

        protected virtual RestClient CreateClient()
        {
            var client = new RestClient(_baseUrl);
            if (CommandTimeout > 0)
            {
                client.Timeout = CommandTimeout;
            }

            // Unlike the address check in CloudConnector, any non-null configuration sets a proxy
            // here.
            if (_proxyConfiguration != null)
            {
                client.Proxy = ProxyConfiguration.GetWebProxy(_proxyConfiguration);
            }

            return client;
        }

        protected virtual RestRequest CreateRequest(string url, Method method, params Parameter[] parameters)
        {
            var request = new RestRequest(url, method, DataFormat.Json);
            if (!string.IsNullOrEmpty(RequestIdParameter))
            {
                // A new Guid is generated per request, so two calls, even retries of the same
                // call, never share an id.
                request.AddHeader(RequestIdParameter, Guid.NewGuid().ToString());
            }

            foreach (var parameter in parameters ?? Array.Empty<Parameter>())
            {
                request.AddParameter(parameter);
            }

            return request;
        }

        protected TResult Execute<TResult>(string url, Method method, object body, Parameter[] parameters)
        {
            var client = CreateClient();
            var request = CreateRequest(url, method, parameters);
            // The body is added after the parameters from CreateRequest; a null body sends none.
            if (body != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }

            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                // The base handler always throws. An override that returns instead lets execution
                // continue to the deserialization below with the failed response's content.
                ProcessResponseError((RestResponse<TResult>)(RestResponse)response);
            }

            // An empty body yields default(TResult), which is why the void overloads can use
            // Execute<object> for calls that answer with no content.
            return string.IsNullOrEmpty(response.Content) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(response.Content);
        }

        /// <summary>
        /// Handles a failed response; by default as <see cref="ProcessResponseError(string, IRestResponse)"/>.
        /// </summary>
        protected virtual void ProcessResponseError<TReturnType>(IRestResponse<TReturnType> response)
        {
            // The prefix text comes from the request, for example "POST 'orders' failed", and may
            // be empty when the response has no request attached.
            ProcessResponseError($"{response.Request?.Method} '{response.Request?.Resource}' failed", response);
        }

        /// <summary>
        /// Throws for a failed response, with the message of the service's error body if it has one.
        /// </summary>
        protected virtual void ProcessResponseError(string errorMessage, IRestResponse response)
        {
            TErrorModel error = null;
            try
            {
                if (!string.IsNullOrEmpty(response.Content))
                {
                    // The error body is read only when present; a body that is not valid JSON for
                    // TErrorModel is ignored instead of replacing the HTTP failure.
                    error = JsonConvert.DeserializeObject<TErrorModel>(response.Content);
                }
            }
            catch (JsonException)
            {
                // the body is no error model; the raw content is reported below
            }

            // The detail comes from the error model's Message first, then the transport error
            // text, then the raw body. For example, a 400 with {"message":"bad id"} gives "400 bad
            // id", provided TErrorModel maps that property.
            var detail = error?.Message ?? response.ErrorMessage ?? response.Content;
            LogError(response.ErrorException, $"{errorMessage}: {(int)response.StatusCode} {detail}");
            // StatusCode 0 means no HTTP answer was received, so the exception then carries a null
            // status code.
            throw new HttpRequestException($"{_logSource}: {errorMessage}: {(int)response.StatusCode} {detail}", response.ErrorException, response.StatusCode == 0 ? null : response.StatusCode);
        }
    }
}
