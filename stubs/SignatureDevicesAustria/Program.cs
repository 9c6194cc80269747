// Stand-in for the Austrian RKSV signature services (they can't be had here): one server on 127.0.0.1 that answers
//   A-Trust a.sign RK online  {base}/{username}/Certificate | ZDA | Sign/JWS   (password in the sign body; sign-device
//                             parameter testUrl = http://127.0.0.1:4791/asignrkonline/v2/)
//   A-Trust HSM (local)       {base}/aSignRkHsm/{keyLabel}/Certificate | ZDA | Sign/JWS   (Basic auth; baseUrl = http://127.0.0.1:4791/)
//   PrimeSign RK              /rs/keys/{keyId}/certificate | certificate.pem, POST /rs/rk/keys/{keyId}/signatures/r1
//                             (Basic auth, body = the receipt's machine readable code; baseUrl = http://127.0.0.1:4791/)
// Each account (username / key label / key id) gets its own ECDSA P-256 key and self-signed certificate on first use,
// and the credentials first used with it; later calls with other credentials are refused with 401.
// Usage: SignatureDevicesAustria [port], default 4791.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using SignatureDevicesAustria;

var port = args.Length > 0 ? int.Parse(args[0]) : 4791;
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var keys = new KeyStore();

// A-Trust a.sign RK online: the user name is in the path, the password in the body of the sign call.
app.MapGet("/asignrkonline/v2/{username}/Certificate", (string username) => Results.Json(keys.Get("atrust-online:" + username, "AT1").CertificateResponse()));
app.MapGet("/asignrkonline/v2/{username}/ZDA", (string username) => Results.Json(new { zdaid = keys.Get("atrust-online:" + username, "AT1").Issuer }));
app.MapPost("/asignrkonline/v2/{username}/Sign/JWS", async (string username, HttpRequest request) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    var key = keys.Get("atrust-online:" + username, "AT1");
    if (!key.Authorize((string)body?["password"]))
        return Results.Unauthorized();
    var payload = (string)body?["jws_payload"];
    return string.IsNullOrEmpty(payload) ? Results.BadRequest() : Results.Json(new { result = key.SignJws(payload) });
});

// A-Trust HSM in the local network: key label in the path, Basic authentication.
app.MapGet("/aSignRkHsm/{keyLabel}/Certificate", (string keyLabel, HttpRequest request) => Authorized("atrust-hsm:" + keyLabel, "AT1", request, key => Results.Json(key.CertificateResponse())));
app.MapGet("/aSignRkHsm/{keyLabel}/ZDA", (string keyLabel, HttpRequest request) => Authorized("atrust-hsm:" + keyLabel, "AT1", request, key => Results.Json(new { zdaid = key.Issuer })));
app.MapPost("/aSignRkHsm/{keyLabel}/Sign/JWS", async (string keyLabel, HttpRequest request) =>
{
    var payload = (string)JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())?["jws_payload"];
    return Authorized("atrust-hsm:" + keyLabel, "AT1", request, key => string.IsNullOrEmpty(payload) ? Results.BadRequest() : Results.Json(new { result = key.SignJws(payload) }));
});

// PrimeSign RK: key id in the path, Basic authentication, the sign body is the plain machine readable code.
app.MapGet("/rs/keys/{keyId}/certificate", (string keyId, HttpRequest request) => Authorized("primesign:" + keyId, "AT3", request, key => Results.Json(key.PrimeSignCertificate())));
app.MapGet("/rs/keys/{keyId}/certificate.pem", (string keyId, HttpRequest request) => Authorized("primesign:" + keyId, "AT3", request, key => Results.Text(key.CertificatePem(), "application/x-pem-file")));
app.MapPost("/rs/rk/keys/{keyId}/signatures/r1", async (string keyId, HttpRequest request) =>
{
    var payload = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
    return Authorized("primesign:" + keyId, "AT3", request, key => string.IsNullOrEmpty(payload) ? Results.BadRequest() : Results.Text(key.SignJws(payload), "application/jose"));
});

Console.WriteLine($"RKSV signature device stand-ins listening on http://127.0.0.1:{port} (/asignrkonline/v2, /aSignRkHsm, /rs)");
app.Run();

IResult Authorized(string account, string issuer, HttpRequest request, Func<SigningKey, IResult> answer)
{
    var key = keys.Get(account, issuer);
    var header = request.Headers.Authorization.ToString();
    var credentials = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : null;
    return key.Authorize(credentials) ? answer(key) : Results.Unauthorized();
}
