/*
 * Signs receipts through a PrimeSign HSM REST service, addressing the key by its id under a
 * validated base URL and authenticating with HTTP Basic credentials. Fetching the certificate
 * takes two GET calls: one returns serial numbers as JSON, the other returns PEM text, which is
 * reduced to its base64 body. The result is cached on the instance. Signing POSTs the receipt's
 * string form as plain text and keeps the third part of the returned JWS. The issuer is fixed to
 * PrimeSign instead of being asked of the service.
 */
using System;
using System.Net;
using System.Text;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.PrimeSign
{
    public sealed class PrimeSignHsm : HsmSignBase
    {
        private readonly string _username;
        private readonly string _password;
        private readonly string _keyId;

        /// <summary>
        /// The base constructor validates the URL first; after that, username, password and keyId
        /// must each be non-empty.
        /// </summary>
        public PrimeSignHsm(ILogger logger, string baseUrl, string keyId, string username, string password, ProxyConfiguration proxyConfiguration = null) : base(logger, baseUrl, proxyConfiguration)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }
            if (string.IsNullOrEmpty(keyId))
            {
                throw new ArgumentNullException(nameof(keyId));
            }

            _username = username;
            _password = password;
            _keyId = keyId;
        }

        public override SecurityCertificateType CertificateType
        {
            get
            {
                return SecurityCertificateType.Hsm;
            }
        }

        public override SecurityCertificateIssuer GetCertificateAuthority()
        {
            return SecurityCertificateIssuer.PrimeSign;
        }

        /// <summary>
        /// Probes by fetching the certificate. GetWebResponse records a 401 or 403 in
        /// AuthenticationError even when it swallows the error, so an exception from the probe maps
        /// to Critical for authentication failures and to Disconnected otherwise.
        /// </summary>
        public override SignDeviceState SignDeviceState
        {
            get
            {
                try
                {
                    GetCertificate(true);
                }
                catch (Exception ex)
                {
                    if (AuthenticationError)
                    {
                        return SignDeviceState.Critical;
                    }
                    else
                    {
                        return SignDeviceState.Disconnected;
                    }
                }
                return SignDeviceState.Connected;
            }
        }

        protected override string ContentType
        {
            get
            {
                return "text/plain;charset=UTF-8";
            }
        }

        /// <summary>
        /// Both reads use GetWebResponse with its default, which logs HTTP failures and returns
        /// empty text instead of throwing.
        /// </summary>
        public override Certificate GetCertificate(bool throwException = false)
        {
            var webRequest = CreateWebRequest(UrlTypeRequest.Certificate);
            string webResponse = GetWebResponse(webRequest);  //get the certificate serial
            PrimeSignCertificate primeSignCertificate = JsonConvert.DeserializeObject<PrimeSignCertificate>(webResponse);
            var cert = new Certificate
            {
                CertificateSerial = primeSignCertificate.SerialNumber,
                CertificateSerialHex = primeSignCertificate.SerialNumberHex
            };

            webRequest = CreateWebRequest(UrlTypeRequest.CertificatePem);
            webResponse = GetWebResponse(webRequest);  //get the pem certificate
            StringBuilder sb = new StringBuilder();
            // Drops the marker lines and joins the rest with whitespace trimmed, which also strips
            // carriage returns. For example, "-----BEGIN CERTIFICATE-----\nMIIB\nAbc=\n-----END
            // CERTIFICATE-----" yields "MIIBAbc=".
            var pemLines = webResponse.Split('\n');
            foreach (var pemLine in pemLines)
            {
                var trimmedLine = pemLine.Trim();
                if (!trimmedLine.StartsWith("-----"))
                {
                    sb.Append(trimmedLine);
                }
            }
            // An empty or marker-only PEM reply throws here, so it is never cached as a
            // certificate.
            if (sb.Length == 0)
            {
                throw new InvalidOperationException("The PEM certificate response is empty.");
            }
            cert.SignatureCertificate = sb.ToString();//base 64 encoded without header and tailer
            this.Certificate = cert;
            return cert;
        }

        /// <summary>
        /// The reply body is the JWS itself; an empty reply from a failed request has fewer than
        /// three parts, so the signature comes back empty.
        /// </summary>
        protected override string SignExecute(ReceiptLine receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            var webRequest = CreateWebRequest(UrlTypeRequest.Sign);
            SetRequestBody(webRequest, receipt.ToString());

            string webResponse = GetWebResponse(webRequest);
            return SignatureFromJws(webResponse);
        }
        
        protected override Uri CreateUri(UrlTypeRequest urlTypeRequest)
        {
            Uri uri;
            switch (urlTypeRequest)
            {
                case UrlTypeRequest.Sign:
                    uri = new Uri(new Uri(baseHsmUrl), $"rs/rk/keys/{_keyId}/signatures/r1");
                    break;

                case UrlTypeRequest.Certificate:
                    uri = new Uri(new Uri(baseHsmUrl), $"rs/keys/{_keyId}/certificate");
                    break;

                case UrlTypeRequest.CertificatePem:
                    uri = new Uri(new Uri(baseHsmUrl), $"rs/keys/{_keyId}/certificate.pem");
                    break;

                // CertificateAuthority has no endpoint here because GetCertificateAuthority
                // answers it locally.
                default:
                    throw new NotImplementedException();
            }
            return uri;
        }

        protected override string GetHttpMethod(UrlTypeRequest urlTypeRequest)
        {
            string method;
            switch (urlTypeRequest)
            {
                case UrlTypeRequest.Sign:
                    method = "POST";
                    break;

                case UrlTypeRequest.Certificate:
                    method = "GET";
                    break;

                case UrlTypeRequest.CertificatePem:
                    method = "GET";
                    break;

                default:
                    throw new NotImplementedException();
            }
            return method;
        }

        /// <summary>
        /// Standard Basic credentials: username and password joined by a colon, UTF-8 encoded and
        /// base64'd.
        /// </summary>
        protected override void AddAuthorizationHeader(HttpWebRequest webRequest)
        {
            webRequest.Headers.Add("Authorization", "Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password)));
        }
    }
}
