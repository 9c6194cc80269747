// Stand-in for the hosts of the Swedish, Slovenian, Serbian and Greek modules (they can't be had here): one server on
// 127.0.0.1 that answers on the paths of the real services and computes its answers from what it receives:
//   Axena cloud control unit (Sweden)   /v44/auth/handshake, /v45/{organisation}/registration/{cash register}/kd
//   FURS (Slovenia)                     /v1/cash_registers/invoices/register (business premise), /v1/cash_registers/invoices
//   V-SDC / E-SDC (Serbia)              /api/v3/status, /api/v3/attention, /api/v3/invoices (E-SDC: the client's VdcUrl
//                                       = http://127.0.0.1:4960/api/v3; V-SDC when the PAC header is sent)
//   Primer myDATA (Greece)              /v2/invoices/sendData, /v2/cashRegister/paymentSignature
//   Impact myDATA (Greece)              /authentication/login, /authentication/refresh, /Invoice/json, /PosTransactions/signpos
// The modules' URLs of these hosts are fixed (HTTPS): the CONNECT proxy port ends the TLS with a self-signed certificate
// for those host names (export it with --export-cert, trust it with SSL_CERT_FILE) and hands the HTTP inside to the
// HTTP port; the service reaches it through the proxy setting (ProxyConfiguration, or HTTPS_PROXY).
// Usage: AuthoritiesSwedenSloveniaSerbiaGreece [--http 4960] [--proxy 4962] [--export-cert file.pem]
using System.Net;
using System.Text.Json.Nodes;
using AuthoritiesSpainCroatia;
using AuthoritiesSwedenSloveniaSerbiaGreece;

var httpPort = 4960;
var proxyPort = 4962;
string exportCert = null;
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--http": httpPort = int.Parse(args[i + 1]); break;
        case "--proxy": proxyPort = int.Parse(args[i + 1]); break;
        case "--export-cert": exportCert = args[i + 1]; break;
    }
}

var certificate = ConnectProxy.CreateServerCertificate("CN=Sweden/Slovenia/Serbia/Greece host stand-in", exportCert,
    "s.srv4pos.com", "a.srv4pos.com", "blagajne-test.fu.gov.si", "blagajne.fu.gov.si", "vsdc.sandbox.suf.purs.gov.rs",
    "test-mydataapi.primer.gr", "wp-mydataapi.primer.gr", "einvoiceapiuat.impact.gr", "einvoiceapi.impact.gr");

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, httpPort));
var app = builder.Build();
var state = new object();
var axena = new AxenaCcu();
var furs = new Furs();
var sdc = new Sdc();
var myData = new MyData();

// Sweden
app.MapGet("/v44/auth/handshake", (HttpRequest r) => Answer(() => axena.Handshake(r.Headers.Authorization)));
app.MapPost("/v45/{organizationId}/registration/{cashRegisterId}/kd", async (HttpRequest r, string organizationId, string cashRegisterId) =>
{
    var body = await Body(r);
    return Answer(() => axena.RegisterReceipt(r.Headers.Authorization, organizationId, cashRegisterId, body));
});
// Slovenia
app.MapPost("/v1/cash_registers/invoices/register", async (HttpRequest r) => { var body = await Body(r); return Answer(() => furs.RegisterPremise(body)); });
app.MapPost("/v1/cash_registers/invoices", async (HttpRequest r) => { var body = await Body(r); return Answer(() => furs.Invoice(body)); });
// Serbia: the V-SDC knows its callers by the PAC header; an E-SDC (the client's own URL) needs none.
app.MapGet("/api/v3/attention", (HttpRequest r) => IsVsdc(r) && string.IsNullOrEmpty(r.Headers["PAC"]) ? Results.Unauthorized() : Results.Ok());
app.MapGet("/api/v3/status", (HttpRequest r) => IsVsdc(r) && string.IsNullOrEmpty(r.Headers["PAC"]) ? Results.Unauthorized() : Answer(sdc.Status));
app.MapPost("/api/v3/invoices", async (HttpRequest r) =>
{
    if (IsVsdc(r) && string.IsNullOrEmpty(r.Headers["PAC"])) return Results.Unauthorized();
    var body = await Body(r);
    return Answer(() => sdc.Invoice(Sdc.RequestedBy(IsVsdc(r) ? r.Headers["PAC"].ToString() : null), body));
});
// Greece
app.MapPost("/v2/invoices/sendData", async (HttpRequest r) => { var body = await Body(r); return Answer(() => myData.PrimerSendData(r.Headers.Authorization, body, r.Host.Host)); });
app.MapPost("/v2/cashRegister/paymentSignature", async (HttpRequest r) => { var body = await Body(r); return Answer(() => myData.PrimerPaymentSignature(r.Headers.Authorization, body)); });
app.MapPost("/authentication/login", async (HttpRequest r) => { var body = await Body(r); return Answer(() => myData.ImpactLogin(body)); });
app.MapPost("/authentication/refresh", (HttpRequest r) => Answer(() => myData.ImpactRefresh(r.Query["refreshToken"])));
app.MapPost("/Invoice/json", async (HttpRequest r) => { var body = await Body(r); return Answer(() => myData.ImpactInvoice(r.Headers["APIKey"], body, r.Host.Host)); });
app.MapPost("/PosTransactions/signpos", async (HttpRequest r) => { var body = await Body(r); return Answer(() => myData.ImpactSignPos(body)); });

ConnectProxy.Start(proxyPort, httpPort, certificate);
Console.WriteLine($"Sweden/Slovenia/Serbia/Greece host stand-ins listening on http://127.0.0.1:{httpPort}, proxy 127.0.0.1:{proxyPort}");
app.Run();

bool IsVsdc(HttpRequest request) => request.Host.Host.EndsWith("suf.purs.gov.rs", StringComparison.OrdinalIgnoreCase);

static async Task<JsonNode> Body(HttpRequest request)
{
    using var reader = new StreamReader(request.Body);
    var text = await reader.ReadToEndAsync();
    try
    {
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text);
    }
    catch (System.Text.Json.JsonException)
    {
        return new JsonObject();
    }
}

IResult Answer(Func<(int Status, object Body)> handler)
{
    (int Status, object Body) answer;
    lock (state)
    {
        answer = handler();
    }

    return Results.Json(answer.Body, statusCode: answer.Status);
}
