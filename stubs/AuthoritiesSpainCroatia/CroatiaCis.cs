// Part of the stand-in for the tax authority services of Spain and Croatia (see Program.cs).
using System.Globalization;
using System.Xml;
using static AuthoritiesSpainCroatia.Checks;

namespace AuthoritiesSpainCroatia
{
    /// <summary>
    /// Croatian CIS (FiskalizacijaService, types f73), invoice operation: checks the signed RacunZahtjev and answers
    /// with a JIR it assigns and remembers per invoice (a repeated delivery of the same invoice gets the same JIR), or
    /// with the errors it found.
    /// </summary>
    internal class CroatiaCis
    {
        private const string F73 = "http://www.apis-it.hr/fin/2012/types/f73";
        private readonly Dictionary<string, (string Jir, string ProtectiveMark)> _invoices = new();

        internal (int Status, string Body) Handle(XmlElement request)
        {
            if (request.LocalName != "RacunZahtjev" || request.NamespaceURI != F73)
            {
                return (500, Fault($"Operation '{request.LocalName}' not offered."));
            }

            var header = Child(request, "Zaglavlje");
            var invoice = Child(request, "Racun");
            var number = Child(invoice, "BrRac");
            var errors = new List<(string Code, string Text)>();

            // The signature passes with whatever certificate the request carries in KeyInfo, and
            // its issuer is not looked at; the real CIS takes only fiscalization certificates
            // issued by FINA.
            if (VerifySignature(request) == null)
            {
                errors.Add(("s004", "Neispravan digitalni potpis."));
            }

            var oib = Text(invoice, "Oib");
            if (!IsValidOib(oib))
            {
                errors.Add(("s005", $"OIB '{oib}' nije ispravan."));
            }

            if (!DateTime.TryParseExact(Text(invoice, "DatVrijeme"), "dd.MM.yyyy'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                errors.Add(("v102", "Datum i vrijeme izdavanja računa nisu ispravni."));
            }

            if (string.IsNullOrEmpty(Text(number, "BrOznRac")) || string.IsNullOrEmpty(Text(number, "OznPosPr")) || string.IsNullOrEmpty(Text(number, "OznNapUr")))
            {
                errors.Add(("v103", "Broj računa nije potpun."));
            }

            if (!decimal.TryParse(Text(invoice, "IznosUkupno"), NumberStyles.Number, CultureInfo.InvariantCulture, out _))
            {
                errors.Add(("v104", "Ukupni iznos računa nije ispravan."));
            }

            var protectiveMark = Text(invoice, "ZastKod") ?? "";
            if (protectiveMark.Length != 32 || !protectiveMark.All(Uri.IsHexDigit))
            {
                errors.Add(("v105", "Zaštitni kod izdavatelja nije ispravan."));
            }

            string jir = null;
            if (errors.Count == 0)
            {
                var key = $"{oib}|{Text(number, "BrOznRac")}|{Text(number, "OznPosPr")}|{Text(number, "OznNapUr")}";
                if (_invoices.TryGetValue(key, out var known) && known.ProtectiveMark != protectiveMark)
                {
                    errors.Add(("v106", "Račun s istim brojem već je fiskaliziran s drugim zaštitnim kodom."));
                }
                else
                {
                    jir = known.Jir ?? Guid.NewGuid().ToString();
                    _invoices[key] = (jir, protectiveMark);
                }
            }

            var answer = $"<tns:RacunOdgovor xmlns:tns=\"{F73}\" Id=\"G{Guid.NewGuid():N}\"><tns:Zaglavlje><tns:IdPoruke>{Escape(Text(header, "IdPoruke"))}</tns:IdPoruke>" +
                         $"<tns:DatumVrijeme>{DateTime.Now:dd.MM.yyyy'T'HH:mm:ss}</tns:DatumVrijeme></tns:Zaglavlje>";
            answer += jir != null
                ? $"<tns:Jir>{jir}</tns:Jir>"
                : "<tns:Greske>" + string.Concat(errors.Select(e => $"<tns:Greska><tns:SifraGreske>{e.Code}</tns:SifraGreske><tns:PorukaGreske>{Escape(e.Text)}</tns:PorukaGreske></tns:Greska>")) + "</tns:Greske>";
            return (200, answer + "</tns:RacunOdgovor>");
        }
    }
}
