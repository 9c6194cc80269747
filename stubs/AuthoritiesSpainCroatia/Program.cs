// Stand-in for the tax authority services of Spain and Croatia, and Slovakia's eKasa (they can't be had here): one server on 127.0.0.1 that
// answers on the paths of the real services, so that only the host name has to point here:
//   AEAT VERI*FACTU  /wlpl/TIKE-CONT/ws/SistemaFacturacion/VerifactuSOAP (and RequerimientoSOAP): registration and query
//   AEAT NIF check   /wlpl/BURT-JDIT/ws/VNifV2SOAP
//   TicketBAI        /TicketBAI/v1/facturas/ (Araba), /WAS/HACI/HTBRecepcionFacturasWEB/rest/recepcionFacturas/alta and
//                    /sarrerak/alta (Gipuzkoa), /N3B4000M/aurkezpena (Bizkaia, LROE 240 gzip)
//   Croatian CIS     /FiskalizacijaServiceTest, /FiskalizacijaService
//   Slovak eKasa     /mdu/soap/services/v2 (SOAP 1.2: RegisterReceipt, RegisterLocation)
// The modules call HTTPS with a client certificate: the server listens with HTTPS on the given ports with a self-signed
// certificate for the authority host names (exported as PEM with --export-cert, for the client's trust: SSL_CERT_FILE),
// on plain HTTP, and as an HTTP proxy (CONNECT) that ends the TLS itself: a client with HTTPS_PROXY=http://127.0.0.1:4795
// reaches the stand-in under the real authority URLs.
// Usage: AuthoritiesSpainCroatia [--http 4793] [--https 4794] [--proxy 4795] [--export-cert file.pem]
using System.Text;
using AuthoritiesSpainCroatia;

var httpPort = 4793;
var httpsPorts = new List<int> { 4794 };
var proxyPort = 4795;
string exportCert = null;
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--http": httpPort = int.Parse(args[i + 1]); break;
        case "--https": httpsPorts = args[i + 1].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(); break;
        case "--proxy": proxyPort = int.Parse(args[i + 1]); break;
        case "--export-cert": exportCert = args[i + 1]; break;
    }
}

var certificate = ConnectProxy.CreateServerCertificate("CN=Spain/Croatia authority stand-in", exportCert,
    "www1.agenciatributaria.gob.es", "prewww1.aeat.es", "prewww10.aeat.es", "pruebas-ticketbai.araba.eus",
    "ticketbai.araba.eus", "tbai-prep.egoitza.gipuzkoa.eus", "tbai-z.egoitza.gipuzkoa.eus", "pruesarrerak.bizkaia.eus",
    "sarrerak.bizkaia.eus", "cistest.apis-it.hr", "cis.porezna-uprava.hr", "iekasa.financnasprava.sk",
    "ekasa.financnasprava.sk");

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel => ConnectProxy.Listen(kestrel, httpPort, httpsPorts, certificate));
var app = builder.Build();

var verifactu = new AeatVerifactu();
var nifCheck = new AeatNifCheck();
var ticketBai = new TicketBaiService();
var cis = new CroatiaCis();
var eKasa = new EKasaSlovakia();

app.MapPost("/wlpl/TIKE-CONT/ws/SistemaFacturacion/VerifactuSOAP", async (HttpRequest r) => Soap(await Body(r), verifactu.Handle));
app.MapPost("/wlpl/TIKE-CONT/ws/SistemaFacturacion/RequerimientoSOAP", async (HttpRequest r) => Soap(await Body(r), verifactu.Handle));
app.MapPost("/wlpl/BURT-JDIT/ws/VNifV2SOAP", async (HttpRequest r) => Soap(await Body(r), nifCheck.Handle));
app.MapPost("/TicketBAI/v1/facturas/", async (HttpRequest r) => Xml(ticketBai.HandleInvoice("Araba", await Body(r))));
app.MapPost("/WAS/HACI/HTBRecepcionFacturasWEB/rest/recepcionFacturas/alta", async (HttpRequest r) => Xml(ticketBai.HandleInvoice("Gipuzkoa", await Body(r))));
app.MapPost("/sarrerak/alta", async (HttpRequest r) => Xml(ticketBai.HandleInvoice("Gipuzkoa", await Body(r))));
app.MapPost("/N3B4000M/aurkezpena", async (HttpRequest r, HttpResponse response) =>
{
    var (status, xml, errorCode, errorMessage) = ticketBai.HandleLroe(await RawBody(r));
    if (errorCode != null)
    {
        response.Headers["eus-bizkaia-n3-codigo-respuesta"] = errorCode;
        response.Headers["eus-bizkaia-n3-mensaje-respuesta"] = errorMessage;
    }
    return Results.Text(xml, "application/xml; charset=utf-8", Encoding.UTF8, status);
});
app.MapPost("/FiskalizacijaServiceTest", async (HttpRequest r) => Soap(await Body(r), cis.Handle));
app.MapPost("/FiskalizacijaService", async (HttpRequest r) => Soap(await Body(r), cis.Handle));
app.MapPost("/mdu/soap/services/v2", async (HttpRequest r) =>
{
    var (status, envelope) = eKasa.Handle(await Body(r));
    return Results.Text(envelope, "application/soap+xml; charset=utf-8", Encoding.UTF8, status);
});

ConnectProxy.Start(proxyPort, httpPort, certificate);
Console.WriteLine($"Spain/Croatia authority stand-ins listening on http://127.0.0.1:{httpPort}, https://127.0.0.1:{string.Join(",", httpsPorts)}, proxy 127.0.0.1:{proxyPort}");
app.Run();

static async Task<string> Body(HttpRequest request) => Encoding.UTF8.GetString(await RawBody(request));

static async Task<byte[]> RawBody(HttpRequest request)
{
    using var buffer = new MemoryStream();
    await request.Body.CopyToAsync(buffer);
    return buffer.ToArray();
}

// SOAP 1.1: the handler gets the first element of the body and returns the answer's body element (or a fault).
static IResult Soap(string envelope, Func<System.Xml.XmlElement, (int Status, string Body)> handler)
{
    var document = new System.Xml.XmlDocument { PreserveWhitespace = true };
    document.LoadXml(envelope);
    var body = document.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0];
    var request = body?.ChildNodes.OfType<System.Xml.XmlElement>().FirstOrDefault();
    (int Status, string Body) answer;
    lock (handler.Target)
    {
        answer = request == null ? (500, Checks.Fault("No request in the SOAP body.")) : handler(request);
    }

    return Results.Text($"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>{answer.Body}</s:Body></s:Envelope>", "text/xml; charset=utf-8", Encoding.UTF8, answer.Status);
}

static IResult Xml((int Status, string Xml) answer) => Results.Text(answer.Xml, "application/xml; charset=utf-8", Encoding.UTF8, answer.Status);
