/*
 * Signs receipts against an A-Trust HSM under a configurable base URL, addressing the key by its
 * label and authenticating with HTTP Basic credentials. The base class builds each request from
 * the CreateUri, GetHttpMethod and AddAuthorizationHeader overrides. Certificate and authority
 * lookups are GET requests whose JSON replies are read into response types. Signing POSTs a JSON
 * body with the receipt payload and keeps the signature part of the returned JWS. A successful
 * certificate lookup caches the certificate and its hex serial on the instance, where Sign picks
 * them up later.
 */
using System;
using System.Net;
using System.Text;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Austria.FonService;
using Microsoft.Extensions.Logging;
using System.Net.Security;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    public class ATrustHsmLocal : HsmSignBase
    {
        /// <summary>
        /// Key label placed in every request path built by CreateUri.
        /// </summary>
        private string _keyLabel;
        /// <summary>
        /// Protected so the hosted subclass can build user-scoped URLs and put the password into
        /// its sign body.
        /// </summary>
        protected string Username;
        protected string Password;

        /// <summary>
        /// keyLabel, username and password must each be non-empty. The base constructor checks the
        /// URL first, so an invalid URL is reported before a missing key label.
        /// </summary>
        public ATrustHsmLocal(ILogger logger, string baseUrl, string keyLabel, string username, string password, ProxyConfiguration proxyConfiguration = null) : base(logger, baseUrl, proxyConfiguration)
        {
            if (string.IsNullOrEmpty(keyLabel))
            {
                throw new ArgumentNullException(nameof(keyLabel));
            }
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            _keyLabel = keyLabel;
            Username = username;
            Password = password;
        }

        public override SecurityCertificateType CertificateType
        {
            get
            {
                return SecurityCertificateType.ServiceProviderHsm;
            }
        }

        /// <summary>
        /// Probes the service by fetching the certificate with exceptions enabled. A failure maps
        /// to Critical when the last HTTP error was 401 or 403, and to Disconnected otherwise. A
        /// successful probe also refreshes the cached certificate and serial.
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
                return "application/json";
            }
        }

        /// <summary>
        /// When the request fails and throwException is false, this returns null and leaves Serial
        /// and Certificate unchanged; a parsed reply replaces both.
        /// </summary>
        public override Certificate GetCertificate(bool throwException = false)
        {
            Logger.LogDebug("GetCertificate");
            HsmCertificateResponse cert = GetWebResponseSerialized<HsmCertificateResponse>(CreateWebRequest(UrlTypeRequest.Certificate), throwException);
            if (cert != null)
            {
                // The hex serial becomes Serial, and the cached Certificate is what SignBase.Sign
                // stamps onto receipt lines.
                Serial = cert.CertificateSerialHex;
                this.Certificate = cert;
            }
            return cert;
        }

        public override SecurityCertificateIssuer GetCertificateAuthority()
        {
            Logger.LogDebug("GetCertificateAuthority");
            // Transport errors are swallowed here, so an empty reply yields Unkown. An empty zdaid
            // makes the issuer parser throw ArgumentNullException, and an unknown code makes it
            // throw NotImplementedException.
            AuthorityResponse authResponse = GetWebResponseSerialized<AuthorityResponse>(CreateWebRequest(UrlTypeRequest.CertificateAuthority));
            if (authResponse != null)
            {
                return GetCertificateIssuerFromString(authResponse.CertificateAuthority);
            }
            return SecurityCertificateIssuer.Unkown;
        }

        protected override string SignExecute(ReceiptLine receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            var webRequest = CreateWebRequest(UrlTypeRequest.Sign);
            SetRequestBody(webRequest, CreateSignRequestBody(receipt));

            // A failed request comes back as an empty string, so signing then yields an empty
            // signature rather than an exception.
            string webResponse = GetWebResponse(webRequest);
            if (!string.IsNullOrEmpty(webResponse))
            {
                // The result field is expected to hold a compact JWS; only its third dot-separated
                // part is returned.
                SignResult s = JsonConvert.DeserializeObject<SignResult>(webResponse);
                if (s != null)
                {
                    return SignatureFromJws(s.Result);
                }
                return "";
            }
            return "";
        }

        /// <summary>
        /// Splices the receipt's string form into a JSON literal; a receipt rendering as R1 gives
        /// {"jws_payload":"R1"}.
        /// </summary>
        protected virtual string CreateSignRequestBody(ReceiptLine receiptLine)
        {
            if (receiptLine == null)
            {
                throw new ArgumentNullException(nameof(receiptLine));
            }
            return "{\"jws_payload\":\"" + receiptLine.ToString() + "\"}";
        }

        /// <summary>
        /// Basic credentials are the username and password joined by a colon, UTF-8 encoded and
        /// base64'd. For example, user a with password b gives Basic YTpi.
        /// </summary>
        protected override void AddAuthorizationHeader(HttpWebRequest webRequest)
        {
            string credentialString = Username + ":" + Password;
            string encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentialString));
            webRequest.Headers.Add("Authorization", "Basic " + encodedCredentials);
        }

        /// <summary>
        /// Each supported request type is mapped to its verb, and any other type, such as
        /// CertificatePem, throws NotImplementedException.
        /// </summary>
        protected override string GetHttpMethod(UrlTypeRequest requestType)
        {
            if (requestType == UrlTypeRequest.CertificateAuthority)
            {
                return "GET";
            }
            else if (requestType == UrlTypeRequest.Certificate)
            {
                return "GET";
            }
            else if (requestType == UrlTypeRequest.Sign)
            {
                return "POST";
            }
            throw new NotImplementedException("Request type '" + requestType.ToString() + "' not implemented.");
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

            return new Uri($"{baseHsmUrl}aSignRkHsm/{_keyLabel}/{url}");
        }
    }
}
