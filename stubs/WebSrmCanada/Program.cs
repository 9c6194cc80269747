// Stand-in for Revenu Québec's WEB-SRM (it can't be had here): one server on 127.0.0.1 that answers on the paths the
// Canadian module calls and computes its answers from what it receives:
//   certificats.[cnfr.]api.rq-fo.ca  /enrolement    a SEV enrols: its CSR is signed, it gets a device id and the WEB-SRM certificate
//   [cnfr.]api.rq-fo.ca              /certificats   the SEV certificate replaced (REM) or removed (SUP)
//                                    /utilisateur   a user (GST/QST numbers) added (AJO) or removed (SUP); the numbers' validity
//                                    /transaction   transactions (current + lot): the ECDSA signature checked with the SEV
//                                                   certificate, kept, answered with the PSI number and date (or refused)
//                                    /document      the user report (RUT), its signature checked, kept, numbered
//   [cnfr.]qr.mev-web.ca             /?f=...        the QR code data decrypted with the WEB-SRM key: the transaction it names
// The module's URLs are fixed (HTTPS): the CONNECT proxy port ends the TLS with a self-signed certificate for those host
// names (export it with --export-cert, trust it with SSL_CERT_FILE) and hands the HTTP inside to the HTTP port; the
// service reaches it through HTTPS_PROXY (the WEB-SRM calls use the process's default proxy).
// Usage: WebSrmCanada [--http 4970] [--https 4971] [--proxy 4972] [--export-cert file.pem]
using System.Text;
using System.Text.Json.Nodes;
using AuthoritiesSpainCroatia;
using WebSrmCanada;

var httpPort = 4970;
var httpsPorts = new List<int> { 4971 };
var proxyPort = 4972;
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

var certificate = ConnectProxy.CreateServerCertificate("CN=WEB-SRM stand-in", exportCert,
    "api.rq-fo.ca", "cnfr.api.rq-fo.ca", "certificats.api.rq-fo.ca", "certificats.cnfr.api.rq-fo.ca", "qr.mev-web.ca",
    "cnfr.qr.mev-web.ca");

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel => ConnectProxy.Listen(kestrel, httpPort, httpsPorts, certificate));
var app = builder.Build();

var webSrm = new WebSrm();
app.MapPost("/enrolement", async (HttpRequest r) => Answer(webSrm.Enrol(Headers(r), await Body(r))));
app.MapPost("/certificats", async (HttpRequest r) => Answer(webSrm.Certificates(Headers(r), await Body(r))));
app.MapPost("/utilisateur", async (HttpRequest r) => Answer(webSrm.User(Headers(r), await Body(r))));
app.MapPost("/transaction", async (HttpRequest r) => Answer(webSrm.Transactions(Headers(r), await Body(r))));
app.MapPost("/document", async (HttpRequest r) => Answer(webSrm.Document(Headers(r), await Body(r))));
app.MapGet("/", (string f) => Answer(webSrm.QrCode(f)));

ConnectProxy.Start(proxyPort, httpPort, certificate);
Console.WriteLine($"WEB-SRM stand-in listening on http://127.0.0.1:{httpPort}, https://127.0.0.1:{string.Join(",", httpsPorts)}, proxy 127.0.0.1:{proxyPort}");
app.Run();

static Dictionary<string, string> Headers(HttpRequest request) =>
    request.Headers.ToDictionary(h => h.Key.ToUpperInvariant(), h => h.Value.ToString());

static async Task<JsonObject> Body(HttpRequest request)
{
    try
    {
        return JsonNode.Parse(await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync()) as JsonObject;
    }
    catch (System.Text.Json.JsonException)
    {
        return null;
    }
}

static IResult Answer((int Status, JsonObject Body) answer) =>
    Results.Text(answer.Body.ToJsonString(), "application/json; charset=utf-8", Encoding.UTF8, answer.Status);
