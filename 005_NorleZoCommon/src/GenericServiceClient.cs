/*
 * Wraps HttpWebRequest calls against a fixed base address for derived service clients. Each helper
 * except DoHeadRequest ends in _DoBodyRequest, which joins BaseUrl, the relative path and a query
 * string from _GetParameters. It then applies Headers, TimeOut and a content type, lets an
 * optional callback write the body, and passes the response to a callback that must read it before
 * it is disposed. DoRequest and DoByteRequest add a socket-error retry and return the text, which
 * DoTypedRequest deserializes as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NorleZo.Common
{
    public abstract class GenericServiceClient
    {
        /// <summary>
        /// Ends with '/' once the constructor has run; request paths are appended directly, so they
        /// should be relative and not start with '/'.
        /// </summary>
        protected string BaseUrl;
        /// <summary>
        /// Set as ContentType on every request before any body callback runs; the multipart helper
        /// overrides it afterwards.
        /// </summary>
        protected string BodyContentType = "application/json";

        /// <summary>
        /// Each entry is added to every request built by _DoBodyRequest, but DoHeadRequest does not
        /// send them. A null dictionary is tolerated.
        /// </summary>
        public Dictionary<string, string> Headers { get; set; } = new();

        /// <summary>
        /// Normalises the trailing slash: "base" becomes "base/" and "base/" is kept as it is. Null
        /// or empty input throws.
        /// </summary>
        public GenericServiceClient(string baseUrl)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentNullException("baseUrl");
            }

            if (!baseUrl.EndsWith("/"))
            {
                BaseUrl = (baseUrl + "/");
                return;
            }
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// Copied to HttpWebRequest.Timeout in milliseconds; null keeps the framework default.
        /// </summary>
        public int? TimeOut { get; set; }

        /// <summary>
        /// Joins username and password with ':' and Base64-encodes the UTF-8 bytes; for "a" and "b"
        /// the text "a:b" gives "Basic YTpi".
        /// </summary>
        public static string GetBasicAuthenticationHeader(string username, string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        /// <summary>
        /// Goes through DoRequest and so inherits its retry; a null or empty response gives
        /// default(TType) without calling Json.NET.
        /// </summary>
        protected TType DoTypedRequest<TType>(string url, string method, string body = null, params QueryParameter[] parameter)
        {
            string response = DoRequest(url, method, body, parameter);
            if (!string.IsNullOrEmpty(response))
            {
                return JsonConvert.DeserializeObject<TType>(response);
            }
            return default(TType);
        }

        /// <summary>
        /// Makes at most two attempts. Each SocketException raises the counter and loops, while a
        /// success breaks out. After two socket failures the method returns the empty string
        /// instead of throwing. Any other exception, including the WebException that HttpWebRequest
        /// raises for error status codes, reaches the caller.
        /// </summary>
        protected string DoRequest(string url, string method, string body = null, params QueryParameter[] parameter)
        {
                        string stringResponse = string.Empty;
                        int socketErrorcount = 0;
                        while (socketErrorcount < 2)
                        {
                                try
                                {
                                        // The string-body overload of _DoRequest is used; the
                                        // callback copies the whole body into stringResponse
                                        // before the response is disposed.
                                        _DoRequest(url, method, delegate(WebResponse webResponse)
                                        {
                                                using (Stream stream = webResponse.GetResponseStream())
                                                {
                                                        using (StreamReader sr = new StreamReader(stream))
                                                        {
                                                                stringResponse = sr.ReadToEnd();
                                                                sr.Close();
                                                        }
                                                }
                                        }, body, parameter);
                                        break;
                                }
                                catch (SocketException)
                                {
                                        socketErrorcount++;
                                        continue;
                                }
                        }
                        return stringResponse;
        }
        /// <summary>
        /// Same two-attempt loop as DoRequest, but the byte body goes through the byte[] overload
        /// and is written unchanged; the response still comes back as text.
        /// </summary>
        protected string DoByteRequest(string url, string method, byte[] body = null, params QueryParameter[] parameter)
        {
                        string stringResponse = string.Empty;
                        int socketErrorcount = 0;
                        while (socketErrorcount < 2)
                        {
                                try
                                {
                                        _DoRequest(url, method, delegate(WebResponse webResponse)
                                        {
                                                using (Stream stream = webResponse.GetResponseStream())
                                                {
                                                        using (StreamReader sr = new StreamReader(stream))
                                                        {
                                                                stringResponse = sr.ReadToEnd();
                                                                sr.Close();
                                                        }
                                                }
                                        }, body, parameter);
                                        break;
                                }
                                catch (SocketException)
                                {
                                        socketErrorcount++;
                                        continue;
                                }
                        }
                        return stringResponse;
        }

        /// <summary>
        /// Sends one file plus optional form fields as multipart/form-data, with no retry. The
        /// caller keeps fileStream, which is read from its current position to its end and is not
        /// disposed here.
        /// </summary>
        protected string DoMultiPartFormDataRequest(
            string url,
            string method,
            string filename,
            Stream fileStream,
            NameValueCollection formFields,
            params QueryParameter[] parameter)
        {
            string stringResponse = string.Empty;

            this._DoBodyRequest(url, method, webResponse =>
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        stringResponse = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                }
            }, webRequest =>
            {
                // The boundary comes from the current tick count in hex, so it changes from call
                // to call; the file data is not scanned for it.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                // This overrides the BodyContentType that _DoBodyRequest set before invoking this
                // callback.
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequest.KeepAlive = true;
                // The whole body is built in memory first, so ContentLength can be set exactly
                // before the request stream is opened.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                    byte[] trailerBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
                    string formFieldTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                    string fileHeaderTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                    // Part order: the file part under the field name "file", then each form field,
                    // then the closing boundary ending in "--". Each field's template opens with
                    // its own boundary line, which also ends the part before it.
                    memoryStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    string fileHeader = string.Format(fileHeaderTemplate, "file", filename);
                    byte[] fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
                    memoryStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                    byte[] buffer = new byte[1024];
                    int bytesRead;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        memoryStream.Write(buffer, 0, bytesRead);
                    if (formFields != null)
                    {
                        foreach (string key in formFields.Keys)
                        {
                            string formField = string.Format(formFieldTemplate, key, formFields[key]);
                            byte[] formFieldBytes = Encoding.UTF8.GetBytes(formField);
                            memoryStream.Write(formFieldBytes, 0, formFieldBytes.Length);
                        }
                    }
                    memoryStream.Write(trailerBytes, 0, trailerBytes.Length);
                    webRequest.ContentLength = memoryStream.Length;
                    memoryStream.Position = 0L;
                    byte[] requestBytes = new byte[memoryStream.Length];
                    memoryStream.Read(requestBytes, 0, requestBytes.Length);
                    memoryStream.Close();
                    using (Stream requestStream = webRequest.GetRequestStream())
                        requestStream.Write(requestBytes, 0, requestBytes.Length);
                }
            }, parameter);
            return stringResponse;
        }

        /// <summary>
        /// Streams the response into fileName through File.Create, which replaces any existing
        /// file. There is no retry, and a string body is sent.
        /// </summary>
        protected void DownloadFile(string url, string method, string fileName, string body = null, params QueryParameter[] parameter)
        {
            _DoRequest(url, method, delegate (WebResponse webResponse)
            {
                using (Stream stream = webResponse.GetResponseStream())
                {
                    using (FileStream filestream = File.Create(fileName))
                    {
                        byte[] buffer = new byte[32768];
                        int read;

                        // Rewinds only when the stream supports seeking, then copies in 32 KB
                        // chunks until Read returns 0.
                        if (stream.CanSeek)
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                        }
                        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            filestream.Write(buffer, 0, read);
                        }
                    }
                }
            }, body, parameter);
        }

        /// <summary>
        /// Builds its own request, so Headers and BodyContentType are not applied. Non-success
        /// codes arrive as a WebException from GetResponse, and the status is read from the
        /// response attached to it.
        /// </summary>
        protected HttpStatusCode DoHeadRequest(string url, params QueryParameter[] parameter)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{BaseUrl}{url}{_GetParameters(url, parameter)}");
            request.Method = "HEAD";
            if (TimeOut != null)
                request.Timeout = (int)TimeOut;

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) { return response.StatusCode; }
            }
            catch (WebException ex) { return ((HttpWebResponse)ex.Response).StatusCode; }
        }

        /// <summary>
        /// Skips null entries and inserts names and values as given, without URL encoding. With url
        /// "items" and a=1, b=2 it returns "?a=1&amp;b=2". With "items?x=1" it returns
        /// "&amp;a=1&amp;b=2", and with "items?" or "items?x=1&amp;" it returns "a=1&amp;b=2".
        /// </summary>
        private string _GetParameters(string url, QueryParameter[] parameter)
        {
            if (parameter == null) return string.Empty;
            if (parameter.Length == 0) return string.Empty;

            List<string> parts = new List<string>();
            foreach (QueryParameter item in parameter)
            {
                if (item != null) parts.Add(($"{item.Name}={item.Value}"));
            }
            if (parts.Count == 0) return "";

            string queryString = string.Join("&", parts.ToArray());

            if (!url.Contains("?")) return $"?{queryString}";

            return url.EndsWith("?") || url.EndsWith("&") ? queryString : $"&{queryString}";
        }
        /// <summary>
        /// A null body sends no request stream and sets ContentLength to 0. Any non-null string,
        /// even an empty one, is UTF-8 encoded and written.
        /// </summary>
        private void _DoRequest(string url, string method, Action<WebResponse> responseAction, string body = null, params QueryParameter[] parameter)
        {
            if (body != null)
            {
                _DoBodyRequest(url, method, responseAction, delegate (HttpWebRequest webRequest)
                {
                    webRequest.ContentType = BodyContentType;

                    byte[] byteArray = Encoding.UTF8.GetBytes(body);

                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(byteArray, 0, byteArray.Length);
                        stream.Close();
                    }
                }, parameter);
                return;
            }
            _DoBodyRequest(url, method, responseAction, null, parameter);
        }

        /// <summary>
        /// Byte-array twin of the string overload; the bytes are written unchanged.
        /// </summary>
        private void _DoRequest(string url, string method, Action<WebResponse> responseAction, byte[] body = null, params QueryParameter[] parameter)
        {
            if (body != null)
            {
                _DoBodyRequest(url, method, responseAction, delegate (HttpWebRequest webRequest)
                {
                    webRequest.ContentType = BodyContentType;

                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                        stream.Close();
                    }
                }, parameter);
                return;
            }
            _DoBodyRequest(url, method, responseAction, null, parameter);
        }

        /// <summary>
        /// The one place a request is sent. ContentType is set before requestStreamAction so the
        /// callback can override it, and the callback writes the body before GetResponse is called.
        /// Without a callback, ContentLength is forced to 0. The response is disposed as soon as
        /// responseAction returns.
        /// </summary>
        private void _DoBodyRequest(string url, string method, Action<WebResponse> responseAction, Action<HttpWebRequest> requestStreamAction, params QueryParameter[] parameter)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{BaseUrl}{url}{_GetParameters(url, parameter)}");
            request.Method = method;

            if (Headers?.Count > 0)
            {
                foreach (KeyValuePair<string, string> keyValue in Headers)
                {
                    request.Headers.Add(keyValue.Key, keyValue.Value);
                }
            }
            if (TimeOut != null)
                request.Timeout = (int)TimeOut;

            request.ContentType = BodyContentType;

            if (requestStreamAction != null)
            {
                requestStreamAction(request);
            }
            else
            {
                request.ContentLength = 0L;
            }

            using (WebResponse response = request.GetResponse())
            {
                responseAction(response);
            }
        }
    }

    /// <summary>
    /// Name/value pair that _GetParameters appends to the query string; the DateTime constructors
    /// format the value through FormatDateTimeQueryParam.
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
        /// Null gives the empty string. Otherwise the value is written as year-month-day, a literal
        /// T, and 24-hour time to whole seconds in invariant culture, with no fraction and no
        /// time-zone suffix.
        /// </summary>
        public static string FormatDateTimeQueryParam(DateTime? dateTime)
        {
                        if (!dateTime.HasValue)
                                return string.Empty;
                        return dateTime.Value.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
    }
}
