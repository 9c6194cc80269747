// Part of the authority stand-in (see Program.cs): the Slovak eKasa SOAP service (e-kasa v2), which can't be had here.
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using static AuthoritiesSpainCroatia.Checks;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// eKasa (SOAP 1.2, WS-Security signed body): RegisterReceipt checks the body signature against the certificate in
    /// the BinarySecurityToken, the receipt's PKP (RSA-SHA256 over DIC|cash register code|receipt type|receipt
    /// number|create date|amount) with that certificate and its OKP (SHA-1 of the PKP, 5 groups of 8 hex digits),
    /// then assigns a receipt id and remembers it per request UUID (a resend of the same receipt gets the same id);
    /// RegisterLocation checks the signature and confirms. Refusals are SOAP faults carrying the eKasa error code.
    /// </summary>
    internal class EKasaSlovakia
    {
        private const string Soap12 = "http://www.w3.org/2003/05/soap-envelope";
        private const string EKasa = "http://financnasprava.sk/ekasa/schema/v2";
        private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private readonly Dictionary<string, (string Id, string Okp)> _receipts = new();

        internal (int Status, string Envelope) Handle(string envelope)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(envelope);
            var body = (XmlElement)document.GetElementsByTagName("Body", Soap12)[0];
            var request = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (request == null || request.NamespaceURI != EKasa)
            {
                return Fault(-2, "No eKasa request in the SOAP 1.2 body.");
            }

            // Any certificate in the BinarySecurityToken is taken as long as the body signature,
            // and later the PKP, verify with it; the real eKasa accepts only the certificate the
            // Slovak Financial Administration issued for the cash register.
            var certificate = VerifyBody(document, body);
            if (certificate == null)
            {
                return Fault(-10, "The WS-Security signature of the body is missing or does not verify.");
            }

            var header = Child(request, "Header");
            lock (_receipts)
            {
                return request.LocalName switch
                {
                    "RegisterReceiptRequest" => RegisterReceipt(request, header, certificate),
                    "RegisterLocationRequest" => Answer("RegisterLocationResponse", header, ""),
                    _ => Fault(-2, $"Operation '{request.LocalName}' not offered.")
                };
            }
        }

        private (int, string) RegisterReceipt(XmlElement request, XmlElement header, X509Certificate2 certificate)
        {
            var data = Child(request, "ReceiptData");
            var codes = Child(request, "ValidationCode");
            string pkp = Child(codes, "PKP")?.InnerText, okp = Child(codes, "OKP")?.InnerText;
            if (data == null || string.IsNullOrEmpty(pkp) || string.IsNullOrEmpty(okp)
                || !DateTimeOffset.TryParse(data.GetAttribute("CreateDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var created))
            {
                return Fault(-2, "ReceiptData, CreateDate, PKP and OKP are required.");
            }

            var signed = string.Join("|", data.GetAttribute("Dic"), data.GetAttribute("CashRegisterCode"), data.GetAttribute("ReceiptType"),
                data.GetAttribute("ReceiptNumber"), created.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture), data.GetAttribute("Amount"));
            byte[] pkpBytes;
            try
            {
                pkpBytes = Convert.FromBase64String(pkp);
            }
            catch (FormatException)
            {
                return Fault(-100, "PKP is not base64.");
            }

            using (var key = certificate.GetRSAPublicKey())
            {
                if (key == null || !key.VerifyData(Encoding.UTF8.GetBytes(signed), pkpBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return Fault(-100, "PKP does not verify with the certificate.");
                }
            }

            var hex = Convert.ToHexStringLower(SHA1.HashData(pkpBytes));
            if (!string.Equals(okp, string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8))), StringComparison.OrdinalIgnoreCase))
            {
                return Fault(-111, "OKP is not the SHA-1 of the PKP.");
            }

            var uuid = header?.GetAttribute("Uuid") ?? "";
            if (_receipts.TryGetValue(uuid, out var known) && known.Okp != okp)
            {
                return Fault(-2, $"Request {uuid} was registered with another OKP.");
            }

            var id = known.Id ?? Guid.NewGuid().ToString("N").ToUpperInvariant();
            _receipts[uuid] = (id, okp);
            return Answer("RegisterReceiptResponse", header, $"<ek:ReceiptData Id=\"{id}\"/>");
        }

        private static (int, string) Answer(string element, XmlElement requestHeader, string content)
        {
            var answer = $"<ek:{element} xmlns:ek=\"{EKasa}\"><ek:Header Uuid=\"{Guid.NewGuid()}\" RequestUuid=\"{Escape(requestHeader?.GetAttribute("Uuid"))}\" " +
                         $"ProcessDate=\"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}\"/>{content}</ek:{element}>";
            return (200, Envelope(answer));
        }

        private static (int, string) Fault(int code, string text)
        {
            var fault = $"<env:Fault xmlns:ek=\"{EKasa}\" ek:EkasaErrorCode=\"{code}\"><env:Code><env:Value>env:Sender</env:Value></env:Code>" +
                        $"<env:Reason><env:Text>{Escape(text)}</env:Text></env:Reason></env:Fault>";
            return (500, Envelope(fault));
        }

        private static string Envelope(string body) => $"<env:Envelope xmlns:env=\"{Soap12}\"><env:Header/><env:Body>{body}</env:Body></env:Envelope>";

        /// <summary>
        /// The certificate of the BinarySecurityToken when the header's signature verifies with it and its reference
        /// is the body; else null.
        /// </summary>
        private static X509Certificate2 VerifyBody(XmlDocument document, XmlElement body)
        {
            var token = document.GetElementsByTagName("BinarySecurityToken", Wsse).OfType<XmlElement>().FirstOrDefault();
            var signature = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            var bodyId = body.GetAttribute("Id", Wsu);
            if (token == null || signature == null || string.IsNullOrEmpty(bodyId))
            {
                return null;
            }

            var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(token.InnerText.Trim()));
            var signedXml = new WsuSignedXml(document);
            signedXml.LoadXml(signature);
            using var key = certificate.GetRSAPublicKey();
            return signedXml.SignedInfo.References.Count == 1 && ((Reference)signedXml.SignedInfo.References[0]).Uri == "#" + bodyId
                   && key != null && signedXml.CheckSignature(key) ? certificate : null;
        }

        /// <summary>
        /// References by wsu:Id, as WS-Security uses them.
        /// </summary>
        private sealed class WsuSignedXml(XmlDocument document) : SignedXml(document)
        {
            public override XmlElement GetIdElement(XmlDocument document, string idValue) =>
                base.GetIdElement(document, idValue)
                ?? document.SelectNodes("//*[@*]").OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Id", Wsu) == idValue);
        }
    }
}
