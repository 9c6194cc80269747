/*
 * Shared HTTP plumbing for network signing devices. Subclasses supply the URL, verb, content type
 * and authorization for each request type, and this base builds the HttpWebRequest, writes its
 * body and reads the reply. A request is created, optionally given a body, then read once through
 * GetWebResponse. That method records whether the last failure was a 401 or 403, so the device
 * state can tell authentication problems from outages. Failures become an empty string unless the
 * caller asks for the exception.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public abstract class HsmSignBase : SignBase
    {
        protected string baseHsmUrl;
        /// <summary>
        /// Set by GetWebResponse: true after a 401 or 403 protocol error, false after any success;
        /// other failures leave it as it was.
        /// </summary>
        protected bool AuthenticationError;
        private readonly ProxyConfiguration _proxyConfiguration;

        protected abstract string ContentType { get; }
        protected abstract Uri CreateUri(UrlTypeRequest requestType);
        protected abstract string GetHttpMethod(UrlTypeRequest requestType);
        protected abstract void AddAuthorizationHeader(HttpWebRequest webRequest);

        public HsmSignBase(ILogger logger, string baseUrl, ProxyConfiguration proxyConfiguration = default) : base(logger)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            if (!baseUrl.EndsWith("/"))
            {
                baseHsmUrl = baseUrl + "/";
            }
            else
            {
                baseHsmUrl = baseUrl;
            }

            if (!ValidateUrl(baseHsmUrl))
            {
                throw new ArgumentException($"Given url '{baseHsmUrl}' is not valid url");
            }

            _proxyConfiguration = proxyConfiguration;
        }

        protected bool ValidateUrl(string url)
        {
            bool result = Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

            return result;
        }

        /// <summary>
        /// Must be called before the response is requested, because HttpWebRequest needs
        /// ContentLength set before the request stream is written.
        /// </summary>
        protected virtual void SetRequestBody(HttpWebRequest webRequest, string body)
        {
            byte[] contentBody = Encoding.UTF8.GetBytes(body);
            webRequest.ContentLength = contentBody.Length;
            webRequest.GetRequestStream().Write(contentBody, 0, contentBody.Length);
        }

        protected HttpWebRequest CreateWebRequest(UrlTypeRequest requestType)
        {
            // CreateUri and GetHttpMethod throw for request types a driver does not support, so no
            // request object is returned for them.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(CreateUri(requestType));
            webRequest.ContentType = ContentType;
            webRequest.Method = GetHttpMethod(requestType);
            webRequest.Timeout = 30000;  // 30 sec
            webRequest.ReadWriteTimeout = 30000;
            webRequest.KeepAlive = false;

            if (_proxyConfiguration != default)
            {
                webRequest.Proxy = ProxyConfiguration.GetWebProxy(_proxyConfiguration);
            }

            AddAuthorizationHeader(webRequest);

            return webRequest;
        }

        protected virtual TType GetWebResponseSerialized<TType>(HttpWebRequest webRequest, bool throwException = false)
        {
            string webResponseString = GetWebResponse(webRequest, throwException);

            if (!string.IsNullOrEmpty(webResponseString))
            {
                return JsonConvert.DeserializeObject<TType>(webResponseString);
            }

            return default;
        }

        protected virtual string GetWebResponse(HttpWebRequest webRequest, bool throwException = false)
        {
            string webResponse;
            try
            {
                // Replaces the 30-second timeout set in CreateWebRequest, so every response wait
                // is capped at 5 seconds; the 30-second read/write timeout still applies to the
                // streams.
                webRequest.Timeout = 5000;
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (var streamReader = new System.IO.StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        webResponse = streamReader.ReadToEnd();
                        AuthenticationError = false;
                        return webResponse;
                    }
                }
            }
            catch (WebException webException)
            {
                // Only HTTP error replies carry a status code; timeouts and connection failures
                // leave AuthenticationError unchanged.
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    if (webException.Response is HttpWebResponse response)
                    {
                        if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            AuthenticationError = true;
                        }
                    }
                }

                Logger.LogError(webException, $"Error getting webresponse for signature on url '{baseHsmUrl}', throwException: '{throwException}'.");
                // With throwException false, the error is only logged and an empty string is
                // returned, which GetWebResponseSerialized turns into default.
                if (throwException)
                {
                    throw;
                }
                return "";
            }
        }
    }
}
