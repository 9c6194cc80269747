// Part of the stand-in for the tax authority services of Spain and Croatia (see Program.cs).
using System.IO.Compression;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using static AuthoritiesSpainCroatia.Checks;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// TicketBAI receiving services: Araba/Gipuzkoa take the signed TicketBAI file and answer with its TicketBAI
    /// identifier; Bizkaia takes the LROE model 240 request (gzip, the TicketBAI files inside in base64) and answers
    /// per record. Each file is checked (signature, issuer NIF, chaining to the issuer's last accepted invoice).
    /// </summary>
    internal class TicketBaiService
    {
        private readonly Dictionary<string, (string Serie, string Number, string Date, string SignatureValue)> _lastInvoice = new();

        internal (int Status, string Xml) HandleInvoice(string region, string body)
        {
            var (identifier, code, text) = Check(region, body);
            var results = code == null ? "" : $"<ResultadosValidacion><ResultadoValidacion><Codigo>{code}</Codigo><Descripcion>{Escape(text)}</Descripcion></ResultadoValidacion></ResultadosValidacion>";
            return (200, $"<T:TicketBaiResponse xmlns:T=\"urn:ticketbai:emision\"><Salida><IdentificadorTBAI>{Escape(identifier)}</IdentificadorTBAI>" +
                         $"<FechaRecepcion>{DateTime.Now:dd-MM-yyyy HH:mm:ss}</FechaRecepcion><Estado>{(code == null ? "00" : "01")}</Estado>{results}</Salida></T:TicketBaiResponse>");
        }

        internal (int Status, string Xml, string ErrorCode, string ErrorMessage) HandleLroe(byte[] body)
        {
            string request;
            try
            {
                using var gzip = new GZipStream(new MemoryStream(body), CompressionMode.Decompress);
                request = new StreamReader(gzip, Encoding.UTF8).ReadToEnd();
            }
            catch (InvalidDataException)
            {
                return (200, "", "B4_1000001", "The request is not gzip compressed.");
            }

            var document = new XmlDocument();
            document.LoadXml(request);
            var records = new StringBuilder();
            foreach (var file in document.GetElementsByTagName("TicketBai").OfType<XmlElement>())
            {
                var (_, code, text) = Check("Bizkaia", Encoding.UTF8.GetString(Convert.FromBase64String(file.InnerText)));
                records.Append($"<Registro><SituacionRegistro><EstadoRegistro>{(code == null ? "Correcto" : "Incorrecto")}</EstadoRegistro>" +
                               (code == null ? "" : $"<CodigoErrorRegistro>{code}</CodigoErrorRegistro><DescripcionErrorRegistroES>{Escape(text)}</DescripcionErrorRegistroES>") +
                               "</SituacionRegistro></Registro>");
            }

            return (200, "<lrpjfecsgap:LROEPJ240FacturasEmitidasConSGAltaRespuesta xmlns:lrpjfecsgap=\"https://www.batuz.eus/fitxategiak/batuz/LROE/esquemas/LROE_PJ_240_1_1_FacturasEmitidas_ConSG_AltaRespuesta_V1_0_1.xsd\">" +
                         $"<Registros>{records}</Registros></lrpjfecsgap:LROEPJ240FacturasEmitidasConSGAltaRespuesta>", null, null);
        }

        /// <summary>
        /// Checks one TicketBAI file; returns its identifier TBAI-{NIF}-{ddMMyy}-{13 characters of the signature}-{CRC-8}
        /// and, when it is refused, the error code and text.
        /// </summary>
        private (string Identifier, string Code, string Text) Check(string region, string ticketBaiXml)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            try
            {
                document.LoadXml(ticketBaiXml);
            }
            catch (XmlException e)
            {
                return (null, "001", "The file is not well-formed XML: " + e.Message);
            }

            var root = document.DocumentElement;
            var nif = Text(Child(Child(root, "Sujetos"), "Emisor"), "NIF");
            var header = Child(Child(root, "Factura"), "CabeceraFactura");
            var (serie, number, date) = (Text(header, "SerieFactura") ?? "", Text(header, "NumFactura"), Text(header, "FechaExpedicionFactura"));
            var signatureValue = document.GetElementsByTagName("SignatureValue", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault()?.InnerText.Replace("\n", "").Replace("\r", "").Trim();

            if (root.LocalName != "TicketBai" || signatureValue == null || VerifySignature(root) == null)
            {
                return (null, "005", "The signature of the file is missing or not valid.");
            }

            if (!IsValidNif(nif))
            {
                return (null, "006", $"The NIF '{nif}' of the issuer is not valid.");
            }

            if (!DateTime.TryParseExact(date, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out var issued))
            {
                return (null, "007", "The issue date of the invoice is not valid.");
            }

            var chain = Child(Child(root, "HuellaTBAI"), "EncadenamientoFacturaAnterior");
            // Once an issuer has sent to this region, each invoice must chain to its last one there (an issuer not seen yet
            // may continue an older chain).
            if (_lastInvoice.TryGetValue(region + "|" + nif, out var last)
                && (chain == null || (Text(chain, "SerieFacturaAnterior") ?? "") != last.Serie || Text(chain, "NumFacturaAnterior") != last.Number
                    || Text(chain, "FechaExpedicionFacturaAnterior") != last.Date || !last.SignatureValue.StartsWith(Text(chain, "SignatureValueFirmaFacturaAnterior") ?? "\0")))
            {
                return (null, "010", "The chaining to the previous invoice does not match the last invoice received.");
            }

            _lastInvoice[region + "|" + nif] = (serie, number, date, signatureValue);
            var identifier = $"TBAI-{nif}-{issued:ddMMyy}-{signatureValue.Substring(0, Math.Min(13, signatureValue.Length))}-";
            return (identifier + Crc8(identifier), null, null);
        }
    }
}
