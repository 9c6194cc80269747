/*
 * Signs receipts through the hosted A-Trust online service by reusing the local HSM driver's
 * request flow, changing only the URL layout and where the password goes. Requests go to base URL,
 * then username, then endpoint. The password travels inside the JSON sign body instead of in a
 * Basic header.
 */
using System;
using System.Net;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    public class ATrustHsm : ATrustHsmLocal
    {
        /// <summary>
        /// An empty or null testUrl falls back to the public service URL; the base constructor then
        /// adds a trailing slash and validates it. The fixed LOCAL label satisfies the parent's
        /// non-empty key label check.
        /// </summary>
        public ATrustHsm(ILogger logger, string username, string password, string testUrl = "", ProxyConfiguration proxyConfiguration = null) : base(logger, (string.IsNullOrEmpty(testUrl) ? "https://rksv.a-trust.at/asignrkonline/v2/" : testUrl), "LOCAL", username, password, proxyConfiguration)
        {
        }

        protected override Uri CreateUri(UrlTypeRequest requestType)
        {
            string url = "";
            if (requestType == UrlTypeRequest.CertificateAuthority)
            {
                url = "ZDA";
            }
            else if (requestType == UrlTypeRequest.Certificate)
            {
                url = "Certificate";
            }
            else if (requestType == UrlTypeRequest.Sign)
            {
                url = "Sign/JWS";
            }
            else
            {
                throw new NotImplementedException("Request type '" + requestType.ToString() + "' not implemented.");
            }
            return new Uri(baseHsmUrl + Username + "/" + url);
        }

        protected override string CreateSignRequestBody(ReceiptLine receiptLine)
        {
            if (receiptLine == null)
            {
                throw new ArgumentNullException(nameof(receiptLine));
            }
            // For password p and a receipt rendering as R1, the body is
            // {"password":"p","jws_payload":"R1"}.
            return "{\"password\":\"" + Password + "\",\"jws_payload\":\"" + receiptLine.ToString() + "\"}";
        }


        /// <summary>
        /// No header is added here, so the certificate and authority GET requests carry no
        /// credentials, and the sign request relies on the password in its body.
        /// </summary>
        protected override void AddAuthorizationHeader(HttpWebRequest webRequest)
        {
        }
    }
}
