// Stand-in for the cloud TSEs of the German module (they can't be had here): one server on 127.0.0.1 that answers on the
// paths of the real services and signs what it receives with its own keys:
//   fiskaly SIGN DE v2       /api/v2/...   (kassensichv-middleware.fiskaly.com; FiskalyCloud)
//   Swissbit Cloud 2.0       /api/v1/tse... (web-tse.de, dev.web-tse.de; SwissbitCloud2Tse)
//   Swissbit Cloud connector v1 on its own plain HTTP port (the TSE parameter connectorUrl; SwissbitCloudTse)
// The fiskaly and Swissbit Cloud 2.0 URLs are fixed in the module; the module's proxy setting (service configuration
// ProxyConfiguration) reaches them through the CONNECT proxy port, which ends the TLS with a self-signed certificate
// for those host names (export it with --export-cert and trust it with SSL_CERT_FILE).
// Usage: TseClouds [--http 4890] [--proxy 4892] [--connector 20001] [--export-cert file.pem]
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using AuthoritiesSpainCroatia;
using TseClouds;

var httpPort = 4890;
var proxyPort = 4892;
var connectorPort = 20001;
string exportCert = null;
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--http": httpPort = int.Parse(args[i + 1]); break;
        case "--proxy": proxyPort = int.Parse(args[i + 1]); break;
        case "--connector": connectorPort = int.Parse(args[i + 1]); break;
        case "--export-cert": exportCert = args[i + 1]; break;
    }
}

var certificate = ConnectProxy.CreateServerCertificate("CN=TSE cloud stand-in", exportCert,
    "kassensichv-middleware.fiskaly.com", "web-tse.de", "dev.web-tse.de");

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.Listen(IPAddress.Loopback, httpPort);
    kestrel.Listen(IPAddress.Loopback, connectorPort);
});
var app = builder.Build();
var state = new object();
var fiskaly = new Fiskaly();
var swissbit = new SwissbitCloud();

app.Map("/api/v2/{**path}", async (HttpContext context, string path) =>
{
    var body = await Json(context.Request);
    lock (state)
    {
        return fiskaly.Handle(context.Request.Method, path, context.Request.Query, context.Request.Headers.Authorization.ToString(), body);
    }
});
app.Map("/api/v1/tse/{**path}", async (HttpContext context, string path) =>
{
    var body = await Json(context.Request);
    lock (state)
    {
        return swissbit.HandleCloud2(context.Request.Method, path ?? "", context.Request.Headers.Authorization.ToString(), body);
    }
});
// Swissbit Cloud connector v1 (its own port): oauth/token, tssdetails, clients, transaction(s), export/transactions/time
app.Map("/{**path}", async (HttpContext context, string path) =>
{
    if (context.Connection.LocalPort != connectorPort)
    {
        return Results.NotFound();
    }

    var body = await Text(context.Request);
    lock (state)
    {
        return swissbit.HandleConnector(context.Request.Method, path ?? "", context.Request.Query, context.Request.Headers.Authorization.ToString(), body);
    }
});

ConnectProxy.Start(proxyPort, httpPort, certificate);
Console.WriteLine($"TSE cloud stand-ins listening on http://127.0.0.1:{httpPort}, proxy 127.0.0.1:{proxyPort}, Swissbit connector http://127.0.0.1:{connectorPort}");
app.Run();

static async Task<string> Text(HttpRequest request)
{
    using var reader = new StreamReader(request.Body, Encoding.UTF8);
    return await reader.ReadToEndAsync();
}

static async Task<JsonNode> Json(HttpRequest request)
{
    var text = await Text(request);
    return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
}
