using System;
using System.Globalization;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai
{
    /// <summary>
    /// TicketBAI identifier pieces: the signature value of a signed file, the issue date and the CRC-8 check code.
    /// </summary>
    internal static class TicketBaiHelpers
    {
        /// <summary>
        /// Text of the ds:SignatureValue element of a signed TicketBAI file, without line breaks.
        /// </summary>
        internal static string ExtractXmlSignatureValue(string documentXml)
        {
            var xmlDocument = new XmlDocument { PreserveWhitespace = true };
            xmlDocument.LoadXml(documentXml);
            var node = xmlDocument.GetElementsByTagName("SignatureValue", SignedXml.XmlDsigNamespaceUrl)[0]
                ?? throw new InvalidOperationException("TicketBai document is not signed.");
            return node.InnerText.Replace("\r", "").Replace("\n", "").Trim();
        }

        /// <summary>
        /// TBAI-{issuer NIF}-{issue date ddMMyy}-{first 13 characters of the signature value}-{CRC-8}.
        /// </summary>
        internal static string GetTicketBaiIdentifier(TicketBai ticketBai, string signatureValue)
        {
            var identifierSansCrc8 = $"TBAI-{ticketBai.Sujetos.Emisor.NIF}-{ExtractFechaExpedicionFactura(ticketBai, "ddMMyy")}-{signatureValue.SubstringChecked(0, 13)}-";
            return identifierSansCrc8 + Crc8(identifierSansCrc8);
        }

        /// <summary>
        /// The issue date of the invoice (stored as dd-MM-yyyy) in the given format.
        /// </summary>
        internal static string ExtractFechaExpedicionFactura(TicketBai ticketBai, string format)
        {
            var issueDate = DateTime.ParseExact(ticketBai.Factura.CabeceraFactura.FechaExpedicionFactura, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            return issueDate.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// CRC-8 (polynomial x^8+x^2+x+1, start 0) of the UTF-8 text, as three decimal digits.
        /// </summary>
        internal static string Crc8(string input)
        {
            byte crc = 0;
            foreach (var b in Encoding.UTF8.GetBytes(input))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }

            return crc.ToString("000", CultureInfo.InvariantCulture);
        }
    }
}
