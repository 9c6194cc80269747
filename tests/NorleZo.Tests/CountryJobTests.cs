using System.IO.Compression;
using System.Net;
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
    private readonly ServiceHost _host;
    private readonly FiscalCloudStandIn _cloud;

    public CountryJobTests(ServiceHost host, FiscalCloudStandIn cloud) => (_host, _cloud) = (host, cloud);

    [Fact]
    public async Task Denmark_saft_route_holds_the_stored_receipts_with_their_signatures()
    {
        var client = CountryJobs.Client(FiscalCountry.Denmark, new ClientConfigurationDenmark());
        var address = new Address { Street = "Main street", StreetNumber = "1", PostalCode = "1000", City = "City", CountryCode = "DNK" };
        (client.TestClient, client.PlatformType, client.FiscalYearStartMonth, client.CompanyAddress, client.StoreAddress) = (false, PlatformType.DotNET, 1, address, address);
        client.CashRegister = new CashRegister { CurrencyIsoCode = "DKK", Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" } };
        client.CompanyIdentification = new[] { (IdentificationType.BusinessIdenticationNumber, "12345678"), (IdentificationType.VatNumber, "DK12345678"), (IdentificationType.FID, "12345678") }
            .Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray();
        await _host.Get<Guid>(HttpMethod.Post, "management/clients/withCloud", new { FiscalClient = client, Licenses = new[] { "GetConfiguration" }, CloudApiKey = FiscalCloudStandIn.Key, CloudApiSecret = FiscalCloudStandIn.Secret });
        _host.Clients.Add(client.UniqueClientId);
        await _host.Get<string>(HttpMethod.Post, $"management/cloud/connect?clientId={client.UniqueClientId}&cloudApiKey={FiscalCloudStandIn.Key}", FiscalCloudStandIn.Secret);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "management/clients/initialize", await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{client.UniqueClientId}/start"));
        void WithCashier(Document receipt) => receipt.User = new User("1", "Cashier", "Anna", "Hansen", DateTimeOffset.Now.AddYears(-1));
        var receipts = new[] { await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, WithCashier), await CountryJobs.Store(_host, client.UniqueClientId, 50m, 40m, 1, 25, WithCashier) };
        var endOfDay = await _host.Get<Document>(HttpMethod.Get, $"closing/{client.UniqueClientId}/endofdayDocument");
        WithCashier(endOfDay);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);

        var saft = XDocument.Parse(await _host.Get<string>(HttpMethod.Get, $"management/denmark/{client.UniqueClientId}/saft?userId=1&fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}"));

        var transactions = saft.Descendants().Where(e => e.Name.LocalName == "cashtransaction").ToList();
        Assert.Equal(receipts.Select(r => r.Signature), transactions.Select(t => t.Elements().Single(e => e.Name.LocalName == "signature").Value));
        Assert.Equal(new[] { "125.00", "50.00" }, transactions.Select(t => decimal.Parse(t.Elements().Single(e => e.Name.LocalName == "transAmntIn").Value, System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
    }

    [Fact]
    public async Task Portugal_saft_pt_export_holds_the_receipts_with_their_hash()
    {
        var client = CountryJobs.Client(FiscalCountry.Portugal, new ClientConfigurationPortugal
        {
            SupportOnlySafTExport = true, ProgramType = ProgramType.InvoicingAndReceipts, SoftwareCertificateNumber = 9999, NifSoftwareProducer = "999999990"
        });
        var address = new Address { Street = "Rua Augusta", StreetNumber = "1", PostalCode = "1100-048", City = "Lisboa", CountryCode = "PRT" };
        (client.FiscalRegion, client.FiscalYearStartMonth, client.PlatformType, client.CompanyAddress, client.StoreAddress) = ("Portugal", 1, PlatformType.DotNET, address, address);
        client.CashRegister.Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" };
        client.CompanyIdentification = new[] { IdentificationType.VatNumber, IdentificationType.TaxNumber, IdentificationType.BusinessIdenticationNumber, IdentificationType.Saftpt }
            .Select(t => new CompanyIdentification { Type = t, Identification = t == IdentificationType.VatNumber ? "PT501964843" : "501964843" }).ToArray();
        await CountryJobs.Create(_host, client);
        foreach (var (number, hash) in new[] { (1, "aGFzaDE="), (2, "aGFzaDI=") })
        {
            await CountryJobs.Store(_host, client.UniqueClientId, 12.3m, 10m, 1, 23, receipt =>
            {
                receipt.DocumentId = $"FS A-{number}";
                var item = (DocumentPositionItem)receipt.Positions[0];
                (item.QuantityUnit.IsoCode, item.ItemSerialNumber) = (QuantityUnitIsoCode.Quantity, "SN-4711");
                receipt.AdditionalFields = new Dictionary<string, string>
                {
                    [PortugalDocumentAdditionalFields.Hash] = hash, [PortugalDocumentAdditionalFields.HashControl] = "1",
                    [PortugalDocumentAdditionalFields.ATCUD] = $"ABCD1234-{number}", [PortugalDocumentAdditionalFields.FiscalDocumentType] = "FS"
                };
            });
        }

        var module = (TrustedFiscalModulePortugal)_host.Server.Services.GetRequiredService<ITrustedFiscalModuleService>().GetTrustedFiscalModule(client.UniqueClientId).ModulImplementation;
        using var zip = new MemoryStream();
        module.ExportSaft(zip, "1", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), false);

        zip.Position = 0;
        using var archive = new ZipArchive(zip);
        using var xml = Assert.Single(archive.Entries).Open();
        var invoices = XDocument.Load(xml).Descendants().Where(e => e.Name.LocalName == "Invoice")
            .ToDictionary(i => i.Elements().Single(e => e.Name.LocalName == "InvoiceNo").Value, i => i.Elements().Single(e => e.Name.LocalName == "Hash").Value);
        Assert.Equal(new Dictionary<string, string> { ["FS A-1"] = "aGFzaDE=", ["FS A-2"] = "aGFzaDI=" }, invoices);
    }

    [Fact]
    public async Task France_eventlog_route_returns_the_signed_chained_entries()
    {
        var client = CountryJobs.Client(FiscalCountry.France, new ClientConfigurationFrance { CertificateNumber = "0042", CertifiedVersions = "6.0" }, "00012");
        (client.LegalForm, client.Capital) = ("SAS", 10000m);
        client.CompanyAddress = new Address { Street = "Rue de Rivoli", StreetNumber = "1", PostalCode = "75001", City = "Paris", CountryCode = "FR" };
        client.CashRegister.Software = new Software { Brand = "TestPos", Version = "6.0" };
        client.CompanyIdentification = new[] { (IdentificationType.VatNumber, "FR12345678901"), (IdentificationType.BusinessIdenticationNumber, "123456789"),
            (IdentificationType.StatisticalClassification, "5610A"), (IdentificationType.CommercialRegisterNumber, "RCS Paris 123456789") }
            .Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray();
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        using var certificate = new CertificateRequest("CN=Test NF525", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        await CountryJobs.Create(_host, client, async () =>
        {
            using var upload = new HttpRequestMessage(HttpMethod.Post, $"/api/v1/management/clients/{client.UniqueClientId}/certificate")
            {
                Content = new MultipartFormDataContent { { new ByteArrayContent(certificate.Export(X509ContentType.Pfx, "pw")), "pfxFile", "client.pfx" } }
            };
            upload.Headers.Add("pfxPassword", "pw");
            Assert.Equal(HttpStatusCode.OK, (await _host.Http.SendAsync(upload)).StatusCode);
        });
        await CountryJobs.Store(_host, client.UniqueClientId, 12m, 10m, 1, 20);

        var entries = await _host.Get<List<JetEntry>>(HttpMethod.Get, $"management/france/eventlog/{client.UniqueClientId}?fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}");

        var signed = entries.Where(e => !e.Purgable).ToList();
        Assert.True(signed.Count >= 2, string.Join(" | ", entries));
        Assert.Contains(signed, e => e.EventCode == 510);
        Assert.Equal('N', signed[0].SignatureChaining);
        for (var i = 0; i < signed.Count; i++)
        {
            Assert.True(key.VerifyData(Encoding.UTF8.GetBytes(signed[i].ToString()), NorleZo.Common.Base64UrlEncode.FromBase64UrlString(signed[i].Signature), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence), signed[i].ToString());
            Assert.Equal(i == 0 ? "" : signed[i - 1].Signature, signed[i].PreviousSignature ?? "");
        }

        // the archive the closing writes, downloaded through the archive route, passes the verify route; tampered, it doesn't
        await _host.Get<FiscalResponse>(HttpMethod.Post, $"closing/{client.UniqueClientId}/cashpointClose?userId=1&userCaption=Cashier");
        var archives = await _host.Get<JArray>(HttpMethod.Get, $"management/france/archive/{client.UniqueClientId}?fromDate={DateTime.Today.AddDays(-1):yyyy-MM-dd}&tillDate={DateTime.Today.AddDays(1):yyyy-MM-dd}");
        var archive = (JObject)Assert.Single(archives);
        async Task<List<JObject>> Verify(string json)
        {
            var response = await _host.Http.PostAsync($"/api/v1/management/france/archive/{client.UniqueClientId}/verify",
                new MultipartFormDataContent { { new StringContent(json), "frenchArchiveFile", "archive.json" } });
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, text);
            return JsonConvert.DeserializeObject<List<JObject>>(text)!;
        }
        Assert.Empty(await Verify(archive.ToString()));
        archive["archiveDateTime"] = DateTime.Now.AddDays(-5);
        Assert.NotEmpty(await Verify(archive.ToString()));
    }
}
