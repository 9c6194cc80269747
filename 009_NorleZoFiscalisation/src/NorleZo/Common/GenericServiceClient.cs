/*
 * Provides a base for HTTP service clients built on HttpWebRequest. All request helpers except
 * DoHeadRequest go through _DoBodyRequest. It builds the address from BaseUrl, the relative url
 * and a query string from _GetParameters, then applies Headers, timeout and content type. A
 * callback writes the body, and a second callback receives the response. DoRequest and
 * DoByteRequest read the response as text and try a second time when the failure is a socket
 * error; DoTypedRequest parses that text as JSON. DownloadFile streams the response to disk, and
 * DoHeadRequest returns only the status code. Subclasses may change BodyContentType, TimeOut and
 * Headers before calling.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace NorleZo.Common
{
    public abstract class GenericServiceClient
    {
        /// <summary>
        /// Set by the constructor to end with "/", so relative urls are simply appended to it.
        /// </summary>
        protected string BaseUrl;
        /// <summary>
        /// Sent as Content-Type on every request built by _DoBodyRequest; the multipart helper
        /// replaces it for its own request.
        /// </summary>
        protected string BodyContentType = "application/json";
        /// <summary>
        /// Timeout in milliseconds, as HttpWebRequest.Timeout takes; when null, body requests use
        /// 900000 ms (15 minutes) and HEAD requests keep the HttpWebRequest default.
        /// </summary>
        public int? TimeOut { get; set; }

        /// <summary>
        /// Extra headers added to every request sent through _DoBodyRequest; DoHeadRequest does not
        /// apply them.
        /// </summary>
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// A null or empty baseUrl throws ArgumentNullException. A missing trailing slash is added,
        /// so base "api" and url "items" combine to "api/items" rather than "apiitems".
        /// </summary>
        public GenericServiceClient(string baseUrl)
        {
            if (string.IsNullOrEmpty(baseUrl))
                throw new ArgumentNullException("baseUrl");

            if (!baseUrl.EndsWith("/"))
                BaseUrl = baseUrl + "/";
            else
                BaseUrl = baseUrl;
        }
        /// <summary>
        /// Joins "username:password", takes its UTF-8 bytes and Base64-encodes them; for example
        /// "a" and "b" give "Basic YTpi". The value is only returned, not added to Headers.
        /// </summary>
        public static string GetBasicAuthenticationHeader(string username, string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        /// <summary>
        /// Runs DoRequest and parses the text with Json.NET; an empty response, including the empty
        /// string returned after two socket failures, yields default(TType), such as null for
        /// reference types.
        /// </summary>
        protected TType DoTypedRequest<TType>(string url, string method, string body = null, params QueryParameter[] parameter)
        {
            var result = DoRequest(url, method, body, parameter);

            if (!string.IsNullOrEmpty(result))
                return JsonConvert.DeserializeObject<TType>(result);

            return default(TType);
        }
        /// <summary>
        /// Makes at most two attempts. A WebException whose inner exception is a SocketException
        /// uses up one attempt and loops again; any other exception propagates, and success breaks
        /// out. If both attempts fail at the socket level the method returns an empty string
        /// instead of throwing, so callers cannot tell that from an empty body. The string-typed
        /// body selects the string overload of _DoRequest.
        /// </summary>
        protected string DoRequest(string url, string method, string body = null, params QueryParameter[] parameter)
        {
            string stringResponse = string.Empty;

            var i = 0;
            while (i < 2)
            {
                try {
                    _DoRequest(url, method, (webResponse) =>
                    {
                        using (var responseStream = webResponse.GetResponseStream())
                        {
                            using (var reader = new StreamReader(responseStream))
                            {
                                stringResponse = reader.ReadToEnd();
                                reader.Close();
                            }
                        }

                    }, body, parameter);
                }
                catch(WebException ex) when (ex.InnerException is System.Net.Sockets.SocketException)
                {
                    i++;
                    continue;
                }

                break;
            }

           return stringResponse;
        }

        /// <summary>
        /// Same two-attempt socket retry and text reading as DoRequest, but the body is sent as raw
        /// bytes through the byte[] overload of _DoRequest, with no re-encoding.
        /// </summary>
        protected string DoByteRequest(string url, string method, byte[] body = null, params QueryParameter[] parameter)
        {
            string stringResponse = string.Empty;

            var i = 0;
            while (i < 2)
            {
                try {
                    _DoRequest(url, method, (webResponse) =>
                    {
                        using (var responseStream = webResponse.GetResponseStream())
                        {
                            using (var reader = new StreamReader(responseStream))
                            {
                                stringResponse = reader.ReadToEnd();
                                reader.Close();
                            }
                        }

                    }, body, parameter);
                }
                catch (WebException ex) when (ex.InnerException is System.Net.Sockets.SocketException)
                {
                    i++;
                    continue;
                }

                break;
            }

            return stringResponse;
        }
        /// <summary>
        /// Sends one file plus optional form fields as multipart/form-data, with no retry. The
        /// whole body is assembled in a MemoryStream first so its length is known before the
        /// request stream is opened.
        /// </summary>
        protected string DoMultiPartFormDataRequest(string url, string method, string filename, Stream fileStream, NameValueCollection formFields, params QueryParameter[] parameter)
        {
            string stringResponse = string.Empty;
            _DoBodyRequest(url, method, (webResponse) =>
            {
                using (var responseStream = webResponse.GetResponseStream())
                {
                    using (var reader = new StreamReader(responseStream))
                    {
                        stringResponse = reader.ReadToEnd();
                        reader.Close();
                    }
                }

            }, (webRequest) => {

                // The boundary is derived from the clock's tick count in hex, so each call builds
                // its own.
                var boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                // Overrides the BodyContentType that _DoBodyRequest set just before invoking this
                // callback.
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequest.KeepAlive = true;

                using (var requestStream = new MemoryStream())
                {
                    var boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                    var endBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");

                    // Each field part starts with CRLF and the boundary, which also ends the
                    // preceding file bytes; field "a" with value "1" becomes CRLF, --boundary,
                    // CRLF, the Content-Disposition line, a blank line, then 1.
                    string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

                    string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                    requestStream.Write(boundarybytes, 0, boundarybytes.Length);

                    // The file part is always named "file" and typed application/octet-stream.
                    string header = string.Format(headerTemplate, "file", filename);
                    byte[] headerbytes = Encoding.UTF8.GetBytes(header);
                    requestStream.Write(headerbytes, 0, headerbytes.Length);


                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                        // Copies from fileStream's current position to its end, so the caller must
                        // position it; the stream is not disposed here.
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            requestStream.Write(buffer, 0, bytesRead);
                        }

                    if (formFields != null)
                    {
                        foreach (string key in formFields.Keys)
                        {
                            string formitem = string.Format(formdataTemplate, key, formFields[key]);
                            byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
                            requestStream.Write(formitembytes, 0, formitembytes.Length);
                        }
                    }

                    // The closing boundary with its trailing "--" ends the multipart body.
                    requestStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                    // ContentLength must be set before GetRequestStream is called on
                    // HttpWebRequest, which is why the body is buffered first.
                    webRequest.ContentLength = requestStream.Length;

                    requestStream.Position = 0;
                    byte[] tempBuffer = new byte[requestStream.Length];
                    requestStream.Read(tempBuffer, 0, tempBuffer.Length);
                    requestStream.Close();


                    using (Stream requestStream2 = webRequest.GetRequestStream())
                    {
                        requestStream2.Write(tempBuffer, 0, tempBuffer.Length);
                        }
                    }

            }, 
            parameter);

            return stringResponse;
        }
        /// <summary>
        /// Streams the response body to fileName in 32 KB chunks, with no retry; File.Create
        /// overwrites an existing file. The file is created only after GetResponse succeeds, so an
        /// HTTP error leaves any existing file untouched.
        /// </summary>
        protected void DownloadFile(string url, string method, string fileName, string body = null, params QueryParameter[] parameter)
        {
            _DoRequest(url, method, (webResponse) => {

                using (var responseStream = webResponse.GetResponseStream())
                {
                    using (var streamWriter = File.Create(fileName))
                    {
                        byte[] buffer = new byte[32768];
                        // Rewinds only streams that allow seeking; others are read from where they
                        // stand.
                        if (responseStream.CanSeek)
                            responseStream.Seek(0, SeekOrigin.Begin);

                        int bytesRead;
                        while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                            streamWriter.Write(buffer, 0, bytesRead);
                    }
                }

            }, body, parameter);
        }

        /// <summary>
        /// Sends a HEAD request and returns its status code. HttpWebRequest throws WebException for
        /// error statuses, so the catch reads the code from ex.Response, turning a 404, for
        /// instance, into a return value. Unlike _DoBodyRequest, this method does not apply Headers
        /// or the 900000 ms default timeout.
        /// </summary>
        protected HttpStatusCode DoHeadRequest(string url, params QueryParameter[] parameter)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(BaseUrl + url + _GetParameters(url, parameter));
            webRequest.Method = "HEAD";
            if (TimeOut.HasValue)
                webRequest.Timeout = TimeOut.Value;

            try
            {
                return ((HttpWebResponse)webRequest.GetResponse()).StatusCode;
            }
            catch (WebException ex)
            {
                return ((HttpWebResponse)ex.Response).StatusCode;
            }
        }

        /// <summary>
        /// Builds the query string from non-null parameters, joining Name=Value pairs as given,
        /// with no escaping. A null or empty array, or one holding only nulls, gives an empty
        /// string. For url "items" with (a,1) and (b,2) the result is "?a=1&amp;b=2".
        /// </summary>
        private string _GetParameters(string url, QueryParameter[] parameter)
        {
            if (parameter == null)
                return string.Empty;

            if (parameter.Length == 0)
                return string.Empty;

            List<string> parameters = new List<string>();

            foreach (var param in parameter)
            {
                if (param == null)
                    continue;
                parameters.Add(param.Name + "=" + param.Value);
            }

            if (parameters.Count == 0)
                return "";

            string result = string.Join("&", parameters.ToArray());

            // If the url already has a query, the result is appended with an "&" prefix.
            if (url.Contains("?"))
                return "&" + result;

            return "?" + result;
        }
        /// <summary>
        /// A non-null body, even an empty string, is UTF-8 encoded and written by a callback. A
        /// null body passes no callback, so _DoBodyRequest sends ContentLength 0.
        /// </summary>
        private void _DoRequest(string url, string method, Action<WebResponse> responseAction, string body = null, params QueryParameter[] parameter)
        {
            if (body != null)
            {
                _DoBodyRequest(url, method, responseAction, (webRequest) =>
                {
                    webRequest.ContentType = BodyContentType;
                    var bodyBuffer = System.Text.Encoding.UTF8.GetBytes(body);

                    using (var requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(bodyBuffer, 0, bodyBuffer.Length);
                        requestStream.Close();
                    }

                }, parameter);
            }
            else
            {
                _DoBodyRequest(url, method, responseAction, null, parameter);
            }
        }
        /// <summary>
        /// Byte-array counterpart of the string overload, chosen when the body argument is typed
        /// byte[] as in DoByteRequest; the bytes are written unchanged.
        /// </summary>
        private void _DoRequest(string url, string method, Action<WebResponse> responseAction, byte[] body = null, params QueryParameter[] parameter)
        {
            if (body != null)
            {
                _DoBodyRequest(url, method, responseAction, (webRequest) =>
                {
                    webRequest.ContentType = BodyContentType;

                    using (var requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(body, 0, body.Length);
                        requestStream.Close();
                    }

                }, parameter);
            }
            else
            {
                _DoBodyRequest(url, method, responseAction, null, parameter);
            }
        }
        /// <summary>
        /// Order matters here. URL, method, headers, timeout and the default Content-Type are set
        /// first. Then requestStreamAction may override Content-Type and writes the body, and only
        /// after that is GetResponse called. GetResponse throws WebException for error statuses and
        /// network failures, and nothing here catches it. The response is disposed once
        /// responseAction returns, so the callback must finish reading inside it.
        /// </summary>
        private void _DoBodyRequest(string url, string method, Action<WebResponse> responseAction, Action<HttpWebRequest> requestStreamAction, params QueryParameter[] parameter)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(BaseUrl + url + _GetParameters(url, parameter));
            webRequest.Method = method;
            //set custom headers
            if(Headers?.Count > 0)
            {
                // Headers are added in dictionary order; WebHeaderCollection.Add rejects
                // restricted headers such as Content-Type, which must go through properties
                // instead.
                foreach(var header in Headers)
                    webRequest.Headers.Add(header.Key, header.Value);
            }
            if (TimeOut.HasValue)
                webRequest.Timeout = TimeOut.Value;
            else
                webRequest.Timeout = 900000;
            webRequest.ContentType = BodyContentType;

            // Without a body callback, ContentLength is set to 0 so the request carries an
            // explicit empty body.
            if (requestStreamAction != null)
            {
                requestStreamAction(webRequest);
            }
            else
                webRequest.ContentLength = 0;

                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    responseAction(webResponse);
                }

        }
    }

    /// <summary>
    /// Name/value pair that _GetParameters renders as Name=Value, both used exactly as stored.
    /// </summary>
    public class QueryParameter
    {
        public QueryParameter()
        {
        }

        public QueryParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// A null DateTime? yields an empty Value, so the parameter still appears as "name=".
        /// </summary>
        public QueryParameter(string name, DateTime? value)
        {
            Name = name;
            Value = FormatDateTimeQueryParam(value);
        }

       
        public QueryParameter(string name, DateTime value) 
        {
            Name = name;
            Value = FormatDateTimeQueryParam(value);
        }

        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Formats with the invariant culture as year-month-day, a literal T, then 24-hour time to
        /// whole seconds, with no fraction or time zone; null gives an empty string.
        /// </summary>
        public static string FormatDateTimeQueryParam(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return string.Empty;

            return dateTime.Value.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
