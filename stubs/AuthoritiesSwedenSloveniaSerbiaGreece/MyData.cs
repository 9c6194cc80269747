// Stand-in for the Greek myDATA providers the module sends invoices to: Primer (test-mydataapi.primer.gr /
// wp-mydataapi.primer.gr, basic authentication) and Impact (einvoiceapiuat.impact.gr / einvoiceapi.impact.gr, login with
// VAT number and licence key, then the access token in the APIKey header). Both keep the invoices they receive in one
// register (as myDATA does): each gets the UID myDATA computes from issuer, date, branch, type, series and number, a
// MARK (the register's running number) and an authentication code; a second invoice with the same UID is refused
// (Impact answers 409 with the first registration), connected MARKs must exist; payment signatures sign the data sent.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace AuthoritiesSwedenSloveniaSerbiaGreece
{
    internal sealed class MyData
    {
        private sealed record Registration(string Uid, long Mark, string AuthenticationCode, string Url);

        private readonly Dictionary<string, Registration> _byUid = new();
        private long _lastMark = 400000000000;
        private readonly RSA _key = RSA.Create(2048);
        private readonly Dictionary<string, (string Vat, DateTimeOffset Expires)> _accessTokens = new();
        private readonly Dictionary<string, (string Vat, DateTimeOffset Expires)> _refreshTokens = new();

        /// <summary>The myDATA UID: SHA-1 (hex) of "issuerVat-issueDate-branch-invoiceType-series-aa".</summary>
        private static string Uid(string vat, string issueDate, string branch, string type, string series, string aa) =>
            Json.Hex(SHA1.HashData(Encoding.UTF8.GetBytes($"{vat}-{issueDate}-{branch}-{type}-{series}-{aa}")));

        private static string CheckVat(string vat) => Regex.IsMatch(vat ?? "", "^[0-9]{9}$") ? null : $"VAT number '{vat}' must have 9 digits.";

        private string CheckCommon(string vat, string type, string series, string aa, decimal net, decimal vatAmount, decimal lineNet, decimal lineVat, IEnumerable<long> connectedMarks)
        {
            return CheckVat(vat)
                   ?? (Regex.IsMatch(type ?? "", @"^[0-9]{1,2}\.[0-9]{1,2}$") ? null : $"Invoice type '{type}' is not valid.")
                   ?? (string.IsNullOrEmpty(series) || string.IsNullOrEmpty(aa) ? "Series and number (aa) are required." : null)
                   ?? (Math.Abs(net - lineNet) > 0.01m || Math.Abs(vatAmount - lineVat) > 0.01m ? $"Summary net {Json.Money(net)} / VAT {Json.Money(vatAmount)} differ from the lines' {Json.Money(lineNet)} / {Json.Money(lineVat)}." : null)
                   ?? connectedMarks.Where(m => !_byUid.Values.Any(r => r.Mark == m)).Select(m => $"Connected MARK {m} is not registered.").FirstOrDefault();
        }

        private Registration Register(string uid, decimal gross, string urlBase)
        {
            var mark = ++_lastMark;
            var code = Json.Hex(SHA1.HashData(Encoding.UTF8.GetBytes($"{uid}|{mark}|{Json.Money(gross)}")));
            return _byUid[uid] = new Registration(uid, mark, code, urlBase + uid);
        }

        // ---- Primer ----

        internal (int Status, object Body) PrimerSendData(string authorization, JsonNode body, string host)
        {
            if (!IsBasic(authorization)) return (401, new { message = "Basic authentication required." });
            var answers = new JsonArray();
            var index = 0;
            foreach (var invoice in body.Arr("invoice"))
            {
                index++;
                var header = invoice.Get("invoiceHeader");
                var issuer = invoice.Get("issuer");
                var details = invoice.Arr("invoiceDetails").ToList();
                var summary = invoice.Get("invoiceSummary");
                var paid = invoice.Get("paymentMethods").Arr("paymentMethodDetails").Sum(p => p.Dec("amount"));
                var error = header == null || issuer == null || summary == null || details.Count == 0 ? "issuer, invoiceHeader, invoiceDetails and invoiceSummary are required." :
                    CheckCommon(issuer.Str("vatNumber"), header.Str("invoiceType"), header.Str("series"), header.Str("aa"), summary.Dec("totalNetValue"), summary.Dec("totalVatAmount"),
                        details.Sum(d => d.Dec("netValue")), details.Sum(d => d.Dec("vatAmount")), header.Arr("multipleConnectedMarks").Select(m => long.Parse(m.ToString(), CultureInfo.InvariantCulture)))
                    ?? (Math.Abs(paid - summary.Dec("totalGrossValue")) > 0.01m ? $"Payments {Json.Money(paid)} differ from the gross total {Json.Money(summary.Dec("totalGrossValue"))}." : null);
                string uid = null;
                if (error == null)
                {
                    uid = Uid(issuer.Str("vatNumber"), header.Str("issueDate"), issuer.Str("branch"), header.Str("invoiceType"), header.Str("series"), header.Str("aa"));
                    if (_byUid.ContainsKey(uid)) error = $"Invoice with UID {uid} is already registered.";
                }

                if (error != null)
                {
                    answers.Add(new JsonObject
                    {
                        ["index"] = index, ["statusCode"] = "ValidationError",
                        ["errors"] = new JsonObject { ["error"] = new JsonArray(new JsonObject { ["message"] = error, ["code"] = 101 }) }
                    });
                    continue;
                }

                var registration = Register(uid, summary.Dec("totalGrossValue"), $"https://{host}/mydatasearch/");
                answers.Add(new JsonObject
                {
                    ["index"] = index, ["invoiceUid"] = uid, ["invoiceMark"] = registration.Mark.ToString(CultureInfo.InvariantCulture),
                    ["authenticationCode"] = registration.AuthenticationCode, ["statusCode"] = "Success"
                });
            }

            return (200, new JsonObject { ["response"] = answers });
        }

        internal (int Status, object Body) PrimerPaymentSignature(string authorization, JsonNode body)
        {
            if (!IsBasic(authorization)) return (401, new { message = "Basic authentication required." });
            if (string.IsNullOrEmpty(body.Str("uid")) || string.IsNullOrEmpty(body.Str("tid")) || body.Dec("paymentAmount") == 0)
                return (200, new { status = "Error", message = "uid, tid and paymentAmount are required." });
            var message = string.Join(";", body.Str("uid"), Json.Money(body.Dec("netValue")), Json.Money(body.Dec("vatValue")), Json.Money(body.Dec("totalValue")), Json.Money(body.Dec("paymentAmount")), body.Str("tid"), body.Str("acquirer"));
            return (200, new { status = "Success", message, signature = Sign(message), apiUrl = "" });
        }

        // ---- Impact ----

        internal (int Status, object Body) ImpactLogin(JsonNode body)
        {
            // The VAT number may carry the Greek country prefix EL.
            var vat = body.Str("vat") is { } v && v.StartsWith("EL", StringComparison.OrdinalIgnoreCase) ? v.Substring(2) : body.Str("vat");
            var error = CheckVat(vat) ?? (string.IsNullOrEmpty(body.Str("key")) ? "Licence key is required." : null);
            return error != null ? (401, new { message = error }) : (200, NewTokens(vat));
        }

        internal (int Status, object Body) ImpactRefresh(string refreshToken)
        {
            if (refreshToken == null || !_refreshTokens.TryGetValue(refreshToken, out var owner) || owner.Expires < DateTimeOffset.Now)
                return (401, new { message = "Refresh token unknown or expired." });
            _refreshTokens.Remove(refreshToken);
            return (200, NewTokens(owner.Vat));
        }

        private object NewTokens(string vat)
        {
            var access = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
            var refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
            _accessTokens[access] = (vat, DateTimeOffset.Now.AddHours(1));
            _refreshTokens[refresh] = (vat, DateTimeOffset.Now.AddDays(1));
            return new { accessToken = access, expiresInSeconds = 3600, refreshToken = new { token = refresh, expires = DateTimeOffset.Now.AddDays(1) } };
        }

        internal (int Status, object Body) ImpactInvoice(string apiKey, JsonNode body, string host)
        {
            if (apiKey == null || !_accessTokens.TryGetValue(apiKey, out var owner) || owner.Expires < DateTimeOffset.Now)
                return (401, new { success = false, message = "APIKey unknown or expired." });
            var issuer = body.Get("issuer");
            var details = body.Arr("details").ToList();
            var summaries = body.Get("summaries");
            var error = issuer == null || summaries == null || details.Count == 0 ? "issuer, details and summaries are required." :
                (issuer.Str("vat") != owner.Vat ? $"Issuer VAT {issuer.Str("vat")} is not the logged-in VAT {owner.Vat}." : null)
                ?? CheckCommon(issuer.Str("vat"), body.Str("invoiceTypeCode"), body.Str("series"), body.Str("number"), summaries.Dec("totalNetAmount"), summaries.Dec("totalVATAmount"),
                    details.Sum(d => d.Dec("netTotal")), details.Sum(d => d.Dec("vatTotal")), body.Arr("multipleConnectedMarks").Select(m => long.Parse(m.ToString(), CultureInfo.InvariantCulture)));
            if (error != null) return (400, new { success = false, statusCode = "ValidationError", message = error });

            var issueDate = DateTime.Parse(body.Str("dateIssued"), CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
            var uid = Uid(issuer.Str("vat"), issueDate, issuer.Str("branchCode") ?? issuer.Str("branch") ?? "0", body.Str("invoiceTypeCode"), body.Str("series"), body.Str("number"));
            var status = 200;
            if (_byUid.TryGetValue(uid, out var registration))
            {
                status = 409;
            }
            else
            {
                registration = Register(uid, summaries.Dec("totalGrossValue"), $"https://{host}/receipt/");
            }

            return (status, new
            {
                success = status == 200, statusCode = status == 200 ? "Success" : "Conflict", message = status == 200 ? "Registered." : "Already registered.",
                mark = registration.Mark, uid, authenticationCode = registration.AuthenticationCode, url = registration.Url, qrCodeString = registration.Url,
                series = body.Str("series"), number = body.Str("number")
            });
        }

        internal (int Status, object Body) ImpactSignPos(JsonNode body)
        {
            var error = CheckVat(body.Str("issuerTin")) ?? (string.IsNullOrEmpty(body.Str("terminalId")) ? "terminalId is required." : null);
            if (error != null) return (400, new { message = error });
            var input = string.Join(";", body.Str("issuerTin"), body.Str("issueDate"), body.Str("branchCode"), body.Str("invoiceTypeCode"), body.Str("series"), body.Str("identifier"),
                Json.Money(body.Dec("totalNetAmount")), Json.Money(body.Dec("totalVatAmount")), Json.Money(body.Dec("totalAmount")), Json.Money(body.Dec("paymentAmount")), body.Str("terminalId"), body.Str("nspCode"));
            return (200, new { input, signature = Sign(input) });
        }

        private string Sign(string data) => Convert.ToBase64String(_key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

        /// <summary>Basic authentication with a user name: "user:password" (decoded as the Axena API key is).</summary>
        private static bool IsBasic(string authorization) => AxenaCcu.ApiKey(authorization)?.IndexOf(':') > 0;
    }
}
