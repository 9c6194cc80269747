// Part of the stand-in for the tax authority services of Spain and Croatia (see Program.cs).
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// The checks the authorities make on what they receive: tax number check characters, XML signatures, CRC-8.
    /// </summary>
    internal static class Checks
    {
        private const string DniLetters = "TRWAGMYFPDXBNJZSQVHLCKE";

        /// <summary>
        /// Spanish NIF: DNI, NIE (X/Y/Z), K/L/M and legal entities (letter, 7 digits, control digit or letter).
        /// </summary>
        internal static bool IsValidNif(string nif)
        {
            nif = nif?.Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(nif) || nif.Length != 9 || !nif.Substring(1, 7).All(char.IsDigit))
            {
                return false;
            }

            char first = nif[0], control = nif[8];
            if (char.IsDigit(first) || "XYZ".Contains(first))
            {
                var number = "XYZ".Contains(first) ? "XYZ".IndexOf(first) + nif.Substring(1, 7) : nif.Substring(0, 8);
                return number.All(char.IsDigit) && DniLetters[(int)(long.Parse(number) % 23)] == control;
            }

            if ("KLM".Contains(first))
            {
                return DniLetters[int.Parse(nif.Substring(1, 7)) % 23] == control;
            }

            if (!"ABCDEFGHJNPQRSUVW".Contains(first))
            {
                return false;
            }

            var sum = 0;
            for (var i = 1; i <= 7; i++)
            {
                var digit = nif[i] - '0';
                sum += i % 2 == 0 ? digit : digit * 2 / 10 + digit * 2 % 10;
            }

            var controlDigit = (10 - sum % 10) % 10;
            return control - '0' == controlDigit || "JABCDEFGHI"[controlDigit] == control;
        }

        /// <summary>
        /// Croatian OIB: eleven digits, the last one the ISO 7064 (mod 11,10) check digit of the first ten.
        /// </summary>
        internal static bool IsValidOib(string oib)
        {
            if (string.IsNullOrEmpty(oib) || oib.Length != 11 || !oib.All(char.IsDigit))
            {
                return false;
            }

            var remainder = 10;
            for (var i = 0; i < 10; i++)
            {
                remainder = (remainder + oib[i] - '0') % 10;
                remainder = (remainder == 0 ? 10 : remainder) * 2 % 11;
            }

            var check = 11 - remainder;
            return (check == 10 ? 0 : check) == oib[10] - '0';
        }

        /// <summary>
        /// CRC-8 (polynomial 0x07, start 0) of the UTF-8 text as three digits, as TicketBAI uses it.
        /// </summary>
        internal static string Crc8(string text)
        {
            byte crc = 0;
            foreach (var b in Encoding.UTF8.GetBytes(text))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }

            return crc.ToString("000");
        }

        /// <summary>
        /// Checks the XML signature inside the element against the certificate it carries in KeyInfo; returns the
        /// signer's certificate or null when the signature is missing or does not verify.
        /// </summary>
        internal static X509Certificate2 VerifySignature(XmlElement signedElement)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.AppendChild(document.ImportNode(signedElement, true));
            var signature = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            if (signature == null)
            {
                return null;
            }

            var signedXml = new SignedXml(document);
            signedXml.LoadXml(signature);
            var certificate = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.OfType<X509Certificate2>()).FirstOrDefault();
            return certificate != null && signedXml.CheckSignature(certificate, true) ? certificate : null;
        }

        internal static string Text(XmlNode parent, string localName)
        {
            return parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName)?.InnerText;
        }

        internal static XmlElement Child(XmlNode parent, string localName)
        {
            return parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName);
        }

        internal static string Escape(string text) => System.Security.SecurityElement.Escape(text ?? "");

        /// <summary>
        /// A SOAP 1.1 fault of the client's side with the text.
        /// </summary>
        internal static string Fault(string text) => $"<s:Fault><faultcode>s:Client</faultcode><faultstring>{Escape(text)}</faultstring></s:Fault>";
    }
}
