/*
 * Drives the shared ServiceHost over HTTP to check country jobs that run after receipts are
 * stored. Each test creates its own client (with the cloud fixture where the country needs it),
 * stores receipts and sometimes an end-of-day document, then reads the country's export back and
 * compares it with what was stored. Denmark's export comes back as XML text and is matched by
 * local element names. Portugal's is written by the module itself into an in-memory zip. France's
 * event log and archive come back as JSON, and their signatures are checked with a key the test
 * generates.
 */
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using NorleZo.FiscalService.Base;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Tests;

/// <summary>
/// Country jobs beyond the receipt, through the service (ServiceHost): Denmark's SAF-T route, Portugal's SAF-T PT export
/// (module method, no route), France's event log route.
/// </summary>
[Collection("service")]
public class CountryJobTests : IClassFixture<FiscalCloudStandIn>
{
    /// <summary>
    /// Comes from the "service" collection, so every test in that collection talks to one host;
    /// each test keeps its data apart by creating a client with its own id.
    /// </summary>
    private readonly ServiceHost _host;
    /// <summary>
    /// One FiscalCloudStandIn for this class, through IClassFixture; it is handed to
    /// CountryJobs.CreateWithCloud for the Denmark clients.
    /// </summary>
    private readonly FiscalCloudStandIn _cloud;

    public CountryJobTests(ServiceHost host, FiscalCloudStandIn cloud) => (_host, _cloud) = (host, cloud);

    [Fact]
    public async Task Denmark_saft_route_holds_the_stored_receipts_with_their_signatures()
    {
        // The Denmark client is created with the cloud fixture and three company identifications;
        // the second value returned is discarded.
        var (client, _) = await CountryJobs.CreateWithCloud(_host, _cloud, FiscalCountry.Denmark, new ClientConfigurationDenmark(), "DKK", "DNK",
            (IdentificationType.BusinessIdenticationNumber, "12345678"), (IdentificationType.VatNumber, "DK12345678"), (IdentificationType.FID, "12345678"));
        // The two receipts are stored in this order, and their signatures are later compared in
        // the same order with the export's cash transactions. The 125 and 50 passed here reappear
        // as the transaction amounts asserted below.
        var receipts = new[] { await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, CountryJobs.WithCashier), await CountryJobs.Store(_host, client.UniqueClientId, 50m, 40m, 1, 25, CountryJobs.WithCashier) };
        // The day is closed before exporting: the end-of-day document is fetched from the closing
        // route, given a cashier, and stored like any other document.
        var endOfDay = await _host.Get<Document>(HttpMethod.Get, $"closing/{client.UniqueClientId}/endofdayDocument");
        CountryJobs.WithCashier(endOfDay);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);

        // The window runs from yesterday to tomorrow, so receipts stored today fall inside it
        // whatever the time of the run. The route returns the XML as a string.
        var saft = XDocument.Parse(await _host.Get<string>(HttpMethod.Get, $"management/denmark/{client.UniqueClientId}/saft?userId=1&fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}"));

        // Elements are matched by LocalName, so the check does not depend on the export's XML
        // namespace.
        var transactions = saft.Descendants().Where(e => e.Name.LocalName == "cashtransaction").ToList();
        Assert.Equal(receipts.Select(r => r.Signature), transactions.Select(t => t.Elements().Single(e => e.Name.LocalName == "signature").Value));
        // Each amount is reparsed with the invariant culture and written with two decimals, so
        // "125" or "125.000" in the XML both compare as "125.00".
        Assert.Equal(new[] { "125.00", "50.00" }, transactions.Select(t => decimal.Parse(t.Elements().Single(e => e.Name.LocalName == "transAmntIn").Value, System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
    }

    [Fact]
    public async Task Denmark_saft_route_holds_each_audit_log_entry_once()
    {
        var (client, _) = await CountryJobs.CreateWithCloud(_host, _cloud, FiscalCountry.Denmark, new ClientConfigurationDenmark(), "DKK", "DNK",
            (IdentificationType.BusinessIdenticationNumber, "12345678"), (IdentificationType.VatNumber, "DK12345678"), (IdentificationType.FID, "12345678"));
        // The module is taken from the host's service provider, so audit entries can be added
        // without an HTTP route.
        var module = _host.Server.Services.GetRequiredService<ITrustedFiscalModuleService>().GetTrustedFiscalModule(client.UniqueClientId);
        // One login is added before each of the two closed days. The export must list "login 1"
        // and "login 2" exactly once each, in order, although two end-of-day closings fall in the
        // range.
        module.AddAuditLog(NorleZo.Fiscalisation.Model.AuditLog.LogEntryType.UserLogin, DateTime.Now, true, out _, "login 1", null, new User("1", "Cashier"));
        await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, CountryJobs.WithCashier);
        var endOfDay = await _host.Get<Document>(HttpMethod.Get, $"closing/{client.UniqueClientId}/endofdayDocument");
        CountryJobs.WithCashier(endOfDay);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);
        module.AddAuditLog(NorleZo.Fiscalisation.Model.AuditLog.LogEntryType.UserLogin, DateTime.Now, true, out _, "login 2", null, new User("1", "Cashier"));
        await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, CountryJobs.WithCashier);
        endOfDay = await _host.Get<Document>(HttpMethod.Get, $"closing/{client.UniqueClientId}/endofdayDocument");
        CountryJobs.WithCashier(endOfDay);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);

        var saft = XDocument.Parse(await _host.Get<string>(HttpMethod.Get, $"management/denmark/{client.UniqueClientId}/saft?userId=1&fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}"));

        // Only events whose eventType child reads UserLogin are kept; any other audit events in
        // the export are ignored.
        var logins = saft.Descendants().Where(e => e.Name.LocalName == "event" && e.Elements().Any(x => x.Name.LocalName == "eventType" && x.Value == "UserLogin"));
        Assert.Equal(new[] { "login 1", "login 2" }, logins.Select(e => e.Elements().Single(x => x.Name.LocalName == "eventText").Value));
    }

    [Fact]
    public async Task Portugal_saft_pt_export_holds_the_receipts_with_their_hash()
    {
        var client = CountryJobs.Portugal();
        await CountryJobs.Create(_host, client);
        // Each receipt carries its own invoice number and hash through
        // CountryJobs.PortugueseInvoice, and the export must reproduce both strings unchanged.
        foreach (var (number, hash) in new[] { (1, "aGFzaDE="), (2, "aGFzaDI=") })
        {
            await CountryJobs.Store(_host, client.UniqueClientId, 12.3m, 10m, 1, 23, CountryJobs.PortugueseInvoice(number, hash));
        }

        // The export has no route, so the module's ModulImplementation is cast to
        // TrustedFiscalModulePortugal and ExportSaft is called directly; the cast throws if the
        // client's module belongs to another country.
        var module = (TrustedFiscalModulePortugal)_host.Server.Services.GetRequiredService<ITrustedFiscalModuleService>().GetTrustedFiscalModule(client.UniqueClientId).ModulImplementation;
        using var zip = new MemoryStream();
        module.ExportSaft(zip, "1", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), false);

        // The stream must be rewound after writing, or ZipArchive would start reading from its
        // end.
        zip.Position = 0;
        using var archive = new ZipArchive(zip);
        // Assert.Single fails unless the archive holds exactly one entry, which is opened as the
        // XML.
        using var xml = Assert.Single(archive.Entries).Open();
        // ToDictionary throws on a repeated InvoiceNo, so a duplicated invoice also fails the
        // test.
        var invoices = XDocument.Load(xml).Descendants().Where(e => e.Name.LocalName == "Invoice")
            .ToDictionary(i => i.Elements().Single(e => e.Name.LocalName == "InvoiceNo").Value, i => i.Elements().Single(e => e.Name.LocalName == "Hash").Value);
        // Dictionary equality compares keys and values, not order.
        Assert.Equal(new Dictionary<string, string> { ["FS A-1"] = "aGFzaDE=", ["FS A-2"] = "aGFzaDI=" }, invoices);
    }

    [Fact]
    public async Task France_eventlog_route_returns_the_signed_chained_entries()
    {
        var client = CountryJobs.France();
        // A P-256 key is created here and put into a self-signed certificate valid from yesterday
        // to a year ahead. The same key verifies each entry below, so the client must sign with
        // this certificate.
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        using var certificate = new CertificateRequest("CN=Test NF525", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        await CountryJobs.CreateFrance(_host, client, certificate);
        await CountryJobs.Store(_host, client.UniqueClientId, 12m, 10m, 1, 20);

        var entries = await _host.Get<List<JetEntry>>(HttpMethod.Get, $"management/france/eventlog/{client.UniqueClientId}?fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}");

        // Purgable entries are left out; only the rest form the signed chain checked below.
        var signed = entries.Where(e => !e.Purgable).ToList();
        // At least two signed entries are required; on failure, every entry is printed.
        Assert.True(signed.Count >= 2, string.Join(" | ", entries));
        Assert.Contains(signed, e => e.EventCode == 510);
        Assert.Equal('N', signed[0].SignatureChaining);
        for (var i = 0; i < signed.Count; i++)
        {
            // The signature is base64url text over the UTF-8 bytes of the entry's ToString(), in
            // DER (Rfc3279) form. Verification therefore holds only if ToString reproduces the
            // signed text exactly.
            Assert.True(key.VerifyData(Encoding.UTF8.GetBytes(signed[i].ToString()), NorleZo.Common.Base64UrlEncode.FromBase64UrlString(signed[i].Signature), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence), signed[i].ToString());
            // The chain links each entry to the one before: for example,
            // signed[2].PreviousSignature must equal signed[1].Signature. The first entry has
            // none, and null is read as empty.
            Assert.Equal(i == 0 ? "" : signed[i - 1].Signature, signed[i].PreviousSignature ?? "");
        }

        // the archive the closing writes, downloaded through the archive route, passes the verify route
        await _host.Get<FiscalResponse>(HttpMethod.Post, $"closing/{client.UniqueClientId}/cashpointClose?userId=1&userCaption=Cashier");
        // After cashpointClose, the archive route for the same window must list exactly one
        // archive.
        var archives = await _host.Get<JArray>(HttpMethod.Get, $"management/france/archive/{client.UniqueClientId}?fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}");
        var archive = (JObject)Assert.Single(archives);
        // Posts the archive JSON as a multipart file field named frenchArchiveFile and returns the
        // list the verify route answers. An unsuccessful status fails the test and shows the body.
        async Task<List<JObject>> Verify(string json)
        {
            var response = await _host.Http.PostAsync($"/api/v1/management/france/archive/{client.UniqueClientId}/verify",
                new MultipartFormDataContent { { new StringContent(json), "frenchArchiveFile", "archive.json" } });
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            return JsonConvert.DeserializeObject<List<JObject>>(text)!;
        }
        // An empty list from the verify route is the expected outcome for the downloaded archive.
        Assert.Empty(await Verify(archive.ToString()));
    }
}
