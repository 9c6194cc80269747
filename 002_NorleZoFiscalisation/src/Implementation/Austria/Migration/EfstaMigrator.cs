/*
 * Reads data from a local HTTP service with plain GET requests built on a base URL that always
 * ends in "/". Connected checks the title of the root page. GetDepJournal streams an export for a
 * date range into a new file. GetAesKey picks a key line out of a text page.
 * GetStartReceiptDateTime pulls the timestamp out of start/ts tags by string search. Every request
 * passes the value from _GetRn as the rn query parameter, and _DoRequest throws on any status
 * other than 200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Migration
{
    public class EfstaMigrator
    {
        private string _serviceUrl;
        private string _registerTenant;

        private ILogger _logger;
        private const string LOG_PREFIX = "EFSTA-Migrator:";

        /// <summary>
        /// Appending a missing trailing slash lets relative paths be joined directly; for example,
        /// a base ending in "svc" becomes "svc/", and "control/rep" is added after it.
        /// </summary>
        public EfstaMigrator(ILogger logger, string serviceUrl, string registerTenant = null)
        {
            if (logger == null)
            {
                throw new System.ArgumentNullException(nameof(logger));
            }
            if (string.IsNullOrEmpty(serviceUrl))
            {
                throw new System.ArgumentNullException(nameof(serviceUrl));
            }

            _serviceUrl = serviceUrl;
            _registerTenant = registerTenant;

            _logger = logger;

            if (!_serviceUrl.EndsWith("/"))
            {
                _serviceUrl += "/";
            }
        }

        /// <summary>
        /// Uppercases both the page and the expected title, so the match ignores case. Any
        /// exception, including a status other than 200, is logged and gives false.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    var responseString = _GetStringRequest("");
                    return responseString.ToUpper().Contains("<title>EFR config</title>".ToUpper());
                }
                catch (System.Exception exception)
                {
                    _logger.LogError(exception, "Error connecting to efsta service");
                    return false;
                }
            }            
        }

        /// <summary>
        /// Uses a one-hour timeout for both the connection and read/write. Returns false after
        /// logging when the request or the copy fails; a partly written file stays on disk.
        /// </summary>
        public bool GetDepJournal(string depJournalFile, DateTime fromDate, DateTime tillDate)
        {
             if (string.IsNullOrEmpty(depJournalFile))
            {
                throw new System.ArgumentNullException(nameof(depJournalFile));
            }

            try
            {
                // Only the date part of each DateTime is sent; the time of day is dropped.
                var url = $"control/export?rn={_GetRn()}&from={fromDate.ToString("yyyy-MM-dd")}&till={tillDate.ToString("yyyy-MM-dd")}";

                _logger.LogDebug($"{LOG_PREFIX} get rep from efsta service: " + url);

                //serve can be very slow !
                _DoRequest(url, 
                    (response) => {
                        using var responseStream = response.GetResponseStream();
                        // CreateNew throws if the file already exists; the catch logs it and the
                        // method returns false.
                        using var fileStream = File.Open(depJournalFile, FileMode.CreateNew, FileAccess.Write);
                        responseStream.CopyTo(fileStream);
                    }, 
                    requestTimeout: 3600000);
            }
            catch (System.Exception exception)
            {
                _logger.LogError(exception, "Error getting journal from efsta service.");
                return false;
            }

            return true;
        }

        public string GetAesKey()
        {
            try
            {
                var response = _GetStringRequest($"control/encryptkey?rn=" + _GetRn());

                // Splits only on Environment.NewLine. The first line that starts with the tag
                // wins, and the text after the tag is trimmed: "Benutzerschlüssel AES-256:  ABC "
                // gives "ABC".
                var lines = response.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                for (int i = 0; i < lines.Length; i++)
                {
                    var keyTag = "Benutzerschlüssel AES-256:";
                    if (lines[i].StartsWith(keyTag))
                    {
                        return lines[i].Substring(keyTag.Length).Trim();
                    }
                }
                // An empty string means either that the tag was not found or that the request
                // failed.
                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting aes key from efsta service.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other public methods, this one lets request exceptions reach the caller.
        /// </summary>
        public DateTime? GetStartReceiptDateTime()
        {
            var depReportEfsta = _GetStringRequest($"control/rep?rn=" + _GetRn(), "application/vnd.efsta.efr.v1+xml; encoding='utf-8'");
            return GetStartReceiptDateTimeXml(depReportEfsta, _logger);
        }

        public static DateTime? GetStartReceiptDateTimeXml(string depReportEfsta, ILogger logger = null)
        {
            // Uppercasing here is what lets _GetInnerXml match its uppercased tags. The timestamp
            // text is uppercased too before DateTime.TryParse reads it with the current culture.
            depReportEfsta = depReportEfsta?.ToUpper();
            if (string.IsNullOrEmpty(depReportEfsta))
            {
                logger?.LogWarning($"{LOG_PREFIX} no response from control/rep got.");
                return null;
            }
            logger?.LogDebug($"{LOG_PREFIX} response from control/rep got.");
            if (!_GetInnerXml(depReportEfsta, "start", out string innerXmlStart))
            {
                return null;
            }            
            if (!_GetInnerXml(innerXmlStart, "ts", out string innerXmlReceiptTimestamp))
            {
                return null;
            }
            if (!DateTime.TryParse(innerXmlReceiptTimestamp, out DateTime result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Expects input that is already uppercase. It takes the first start tag and the first end
        /// tag after it: "&lt;A&gt;&lt;B&gt;x&lt;/B&gt;&lt;/A&gt;" with tag "b" gives "x".
        /// </summary>
        private static bool _GetInnerXml(string input, string tag, out string innerXml)
        {
            innerXml = "";
            var startTag = "<" + tag.ToUpper() + ">";
            var endTag = "</" + tag.ToUpper() + ">";
            if (!input.Contains(startTag) || !input.Contains(endTag))
            {
                return false;
            }
            var substringStart = input.Substring(input.IndexOf(startTag) + startTag.Length);
            // Catches an end tag that appears only before the start tag.
            if (!substringStart.Contains(endTag))
            {
                return false;
            }
            innerXml = substringStart.Substring(0, substringStart.IndexOf(endTag));
            return true;
        }

        #region HTTP

        private string _GetStringRequest(string url, string contentType = null)
        {            
            string returnString = string.Empty;

            _DoRequest(url, (response) =>
            {
                // Always decodes as UTF-8, whatever charset the response declares.
                using (var responseReader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    returnString = responseReader.ReadToEnd();
                }
            }, contentType: contentType);

            return returnString;
        }


        private void _DoRequest(string url, Action<HttpWebResponse> responseAction, int? requestTimeout = null, string contentType = null)
        {
            var getRequestUrl = _serviceUrl + url;
            var requestUri = new Uri(getRequestUrl);

            var request = System.Net.WebRequest.CreateHttp(requestUri);
            request.Method = "GET";
            if (requestTimeout.HasValue)
            {
                request.Timeout = requestTimeout.Value;
                request.ReadWriteTimeout = requestTimeout.Value;
            }
            if (!string.IsNullOrEmpty(contentType))
            {
                request.ContentType = contentType;
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // GetResponse already throws for error statuses; this check also rejects other
                // codes such as 204.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new System.Net.WebException($"Request to {getRequestUrl} failed, status code: {response.StatusCode}");
                }
                responseAction(response);
            }
        }

        /// <summary>
        /// Uses the tenant when one is set, otherwise the literal "def".
        /// </summary>
        private string _GetRn()
        {
            if (!string.IsNullOrEmpty(_registerTenant))
            {
                return _registerTenant;
            }
            return "def";
        }

        #endregion


    }
}
