// Part of the stand-in for the tax authority services of Spain and Croatia (see Program.cs).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using static AuthoritiesSpainCroatia.Checks;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// AEAT VERI*FACTU (SistemaFacturacion): RegFactuSistemaFacturacion checks each registration record (issuer, NIF,
    /// fingerprint recomputed from the record, chaining to the issuer's last accepted record, duplicates), keeps the
    /// accepted ones and answers per record; ConsultaFactuSistemaFacturacion lists the kept records of an issuer.
    /// </summary>
    internal class AeatVerifactu
    {
        private const string Base = "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/";
        private readonly List<Record> _records = new();

        private sealed record Record(string Nif, string NumSerie, string FechaExpedicion, string ImporteTotal, string Huella, string Csv);

        internal (int Status, string Body) Handle(XmlElement request)
        {
            return request.LocalName switch
            {
                "RegFactuSistemaFacturacion" => Register(request),
                "ConsultaFactuSistemaFacturacion" => Query(request),
                _ => (500, Fault($"Operation '{request.LocalName}' not offered."))
            };
        }

        private (int, string) Register(XmlElement request)
        {
            var issuerNif = Text(Child(Child(request, "Cabecera"), "ObligadoEmision"), "NIF");
            var csv = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
            var lines = new StringBuilder();
            int accepted = 0, rejected = 0;

            // Only RegistroAlta entries are read from each RegistroFactura. The AEAT service also
            // accepts cancellations (RegistroAnulacion), which this stub does not handle.
            foreach (var registration in request.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "RegistroFactura").Select(e => Child(e, "RegistroAlta")))
            {
                var id = Child(registration, "IDFactura");
                var nif = Text(id, "IDEmisorFactura");
                var numSerie = Text(id, "NumSerieFactura");
                var fecha = Text(id, "FechaExpedicionFactura");
                var error = CheckRegistration(issuerNif, registration, nif, numSerie, fecha);

                if (error == null)
                {
                    _records.Add(new Record(nif, numSerie, fecha, Text(registration, "ImporteTotal"), Text(registration, "Huella"), csv));
                    accepted++;
                }
                else
                {
                    rejected++;
                }

                lines.Append($"<tikR:RespuestaLinea><tikR:IDFactura><sf:IDEmisorFactura>{Escape(nif)}</sf:IDEmisorFactura><sf:NumSerieFactura>{Escape(numSerie)}</sf:NumSerieFactura>" +
                             $"<sf:FechaExpedicionFactura>{Escape(fecha)}</sf:FechaExpedicionFactura></tikR:IDFactura><tikR:EstadoRegistro>{(error == null ? "Correcto" : "Incorrecto")}</tikR:EstadoRegistro>" +
                             (error == null ? "" : $"<tikR:CodigoErrorRegistro>{error.Value.Code}</tikR:CodigoErrorRegistro><tikR:DescripcionErrorRegistro>{Escape(error.Value.Text)}</tikR:DescripcionErrorRegistro>") +
                             "</tikR:RespuestaLinea>");
            }

            var state = rejected == 0 ? "Correcto" : accepted == 0 ? "Incorrecto" : "ParcialmenteCorrecto";
            return (200, $"<tikR:RespuestaRegFactuSistemaFacturacion xmlns:tikR=\"{Base}RespuestaSuministro.xsd\" xmlns:sf=\"{Base}SuministroInformacion.xsd\">" +
                         (accepted > 0 ? $"<tikR:CSV>{csv}</tikR:CSV>" : "") + $"<tikR:EstadoEnvio>{state}</tikR:EstadoEnvio>{lines}</tikR:RespuestaRegFactuSistemaFacturacion>");
        }

        private (string Code, string Text)? CheckRegistration(string issuerNif, XmlElement registration, string nif, string numSerie, string fecha)
        {
            // Only the NIF format is checked here; the AEAT service also checks the NIF against
            // its census.
            if (!IsValidNif(issuerNif))
            {
                return ("4109", "The NIF format is incorrect.");
            }

            if (nif != issuerNif)
            {
                return ("1108", "The NIF of the IDEmisorFactura must be the same as the NIF of the ObligadoEmision.");
            }

            if (_records.Any(r => r.Nif == nif && r.NumSerie == numSerie && r.FechaExpedicion == fecha))
            {
                return ("3000", "Duplicate billing record.");
            }

            // Chaining: once an issuer has records here, every new one names the last accepted record (the stand-in
            // keeps records only while it runs, so an issuer it has not seen may continue an older chain).
            var last = _records.LastOrDefault(r => r.Nif == nif);
            var chain = Child(registration, "Encadenamiento");
            var previous = Child(chain, "RegistroAnterior");
            var previousHuella = Text(previous, "Huella") ?? "";
            if (last != null && (previous == null || Text(previous, "NumSerieFactura") != last.NumSerie || Text(previous, "FechaExpedicionFactura") != last.FechaExpedicion || previousHuella != last.Huella))
            {
                return ("1180", "Error in the Encadenamiento block.");
            }

            // Fingerprint: SHA-256 over the record's key fields in the order the specification fixes.
            if (!DateTimeOffset.TryParse(Text(registration, "FechaHoraHusoGenRegistro"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var generated))
            {
                return ("1100", "Incorrect field value or type.");
            }

            var input = $"IDEmisorFactura={nif}&NumSerieFactura={numSerie}&FechaExpedicionFactura={fecha}&TipoFactura={Text(registration, "TipoFactura")}" +
                        $"&CuotaTotal={Text(registration, "CuotaTotal")}&ImporteTotal={Text(registration, "ImporteTotal")}&Huella={previousHuella}" +
                        $"&FechaHoraHusoGenRegistro={generated.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture)}";
            var huella = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
            return huella == Text(registration, "Huella") ? null : ("2000", "The calculation of the fingerprint provided is incorrect.");
        }

        private (int, string) Query(XmlElement request)
        {
            var nif = Text(Child(Child(request, "Cabecera"), "ObligadoEmision"), "NIF");
            var filter = Child(request, "FiltroConsulta");
            var period = Child(filter, "PeriodoImputacion");
            var year = Text(period, "Ejercicio");
            var month = Text(period, "Periodo");
            var numSerie = Text(filter, "NumSerieFactura");

            var found = _records.Where(r => r.Nif == nif
                                            && (year == null || r.FechaExpedicion.EndsWith("-" + year))
                                            && (month == null || r.FechaExpedicion.Substring(3, 2) == month)
                                            && (numSerie == null || r.NumSerie == numSerie)).ToList();

            // Pagination is always reported as N and every found record as Correcta. The AEAT
            // service pages long results and can report records as Anulada or AceptadaConErrores.
            var answer = new StringBuilder($"<tikLRRC:RespuestaConsultaFactuSistemaFacturacion xmlns:tikLRRC=\"{Base}RespuestaConsultaLR.xsd\" xmlns:sf=\"{Base}SuministroInformacion.xsd\">" +
                                           $"<tikLRRC:IndicadorPaginacion>N</tikLRRC:IndicadorPaginacion><tikLRRC:ResultadoConsulta>{(found.Count > 0 ? "ConDatos" : "SinDatos")}</tikLRRC:ResultadoConsulta>");
            foreach (var record in found)
            {
                answer.Append($"<tikLRRC:RegistroRespuestaConsultaFactuSistemaFacturacion><tikLRRC:IDFactura><sf:IDEmisorFactura>{Escape(record.Nif)}</sf:IDEmisorFactura>" +
                              $"<sf:NumSerieFactura>{Escape(record.NumSerie)}</sf:NumSerieFactura><sf:FechaExpedicionFactura>{record.FechaExpedicion}</sf:FechaExpedicionFactura></tikLRRC:IDFactura>" +
                              $"<tikLRRC:ImporteTotal>{Escape(record.ImporteTotal)}</tikLRRC:ImporteTotal><tikLRRC:Huella>{record.Huella}</tikLRRC:Huella><tikLRRC:EstadoRegistro>Correcta</tikLRRC:EstadoRegistro>" +
                              "</tikLRRC:RegistroRespuestaConsultaFactuSistemaFacturacion>");
            }

            return (200, answer + "</tikLRRC:RespuestaConsultaFactuSistemaFacturacion>");
        }
    }

    /// <summary>
    /// AEAT NIF check (VNifV2): a NIF whose check character is right counts as identified (the stand-in has no census).
    /// </summary>
    internal class AeatNifCheck
    {
        private const string Sal = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2Sal.xsd";

        internal (int Status, string Body) Handle(XmlElement request)
        {
            var answer = new StringBuilder($"<VNifV2Sal:VNifV2Sal xmlns:VNifV2Sal=\"{Sal}\">");
            foreach (var taxpayer in request.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Contribuyente"))
            {
                var nif = Text(taxpayer, "Nif");
                answer.Append($"<VNifV2Sal:Contribuyente><VNifV2Sal:Nif>{Escape(nif)}</VNifV2Sal:Nif><VNifV2Sal:Nombre>{Escape(Text(taxpayer, "Nombre"))}</VNifV2Sal:Nombre>" +
                              $"<VNifV2Sal:Resultado>{(IsValidNif(nif) ? "Identificado" : "NO IDENTIFICADO")}</VNifV2Sal:Resultado></VNifV2Sal:Contribuyente>");
            }

            return (200, answer + "</VNifV2Sal:VNifV2Sal>");
        }
    }
}
