/*
 * Settings that GetWebProxy turns into a WebProxy, with optional credentials.
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace NorleZo.Common
{
    public class ProxyConfiguration
    {
        public string Address { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool ByPassOnLocal { get; set; }
        public string[] BypassList { get; set; }

        public static WebProxy GetWebProxy(ProxyConfiguration proxyConfiguration)
        {
            if (proxyConfiguration == null) throw new ArgumentNullException("proxyConfiguration");

            // Address must be an absolute URI or the Uri constructor throws; the bypass settings
            // are passed through unchanged.
            var webProxy = new WebProxy(new Uri(proxyConfiguration.Address), proxyConfiguration.ByPassOnLocal, proxyConfiguration.BypassList);

            // Credentials are assigned only when both username and password are non-empty;
            // otherwise none are set.
            if (!string.IsNullOrEmpty(proxyConfiguration.Username) && !string.IsNullOrEmpty(proxyConfiguration.Password))
            {
                webProxy.Credentials = new NetworkCredential(proxyConfiguration.Username, proxyConfiguration.Password);
            }

            return webProxy;

        }
    }
}
