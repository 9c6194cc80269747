/*
 * Drives fiscal clients of several countries end to end over the service's HTTP routes on the
 * shared ServiceHost. Create sends a client, runs an optional hook, then initializes it with its
 * start document. Store opens a receipt with createDocument, lets a hook edit it, validates it and
 * stores it. The hooks carry country specifics, such as uploading the French certificate before
 * initialization or writing Portuguese invoice fields after createDocument. The test classes share
 * ServiceHost through the "service" collection, and the Denmark and Norway tests also share a
 * FiscalCloudStandIn whose issued certificate checks their signatures.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using FiscalCloud;
using Newtonsoft.Json.Linq;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.Fiscalisation.Implementation.Norway.Signing;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Tests;

/// <summary>
/// Each country's receipt job through the service's routes (client sent as JSON to PUT management/clients, initialized
/// with its start document, receipt opened with createDocument and stored with storeDocument), on the ServiceHost.
/// </summary>
public static class CountryJobs
{
    /// <summary>
    /// Every call makes new client and licence GUIDs. The terminal number is random in 100–998,
    /// because Next's upper bound is exclusive, and the store number defaults to "1".
    /// </summary>
    public static FiscalClient Client(FiscalCountry country, IFiscalImplementationConfiguration configuration, string storeNumber = "1") => new FiscalClient
    {
        UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = country, TestClient = true, CompanyName = "Test company",
        StoreNumber = storeNumber, TerminalNumber = Random.Shared.Next(100, 999).ToString(), CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
        FiscalModulImplementationConfiguration = configuration
    };

    /// <summary>PUT management/clients, then POST management/clients/initialize with the client's start document.</summary>
    public static async Task<FiscalResponse?> Create(ServiceHost host, FiscalClient client, Func<Task>? beforeInitialize = null)
    {
        // The PUT must succeed before the id is recorded in host.Clients.
        Assert.Equal(HttpStatusCode.OK, (await host.Send(HttpMethod.Put, "management/clients", client)).StatusCode);
        host.Clients.Add(client.UniqueClientId);
        // The hook runs after the client exists and before it is initialized, which is where
        // CreateFrance uploads its certificate.
        if (beforeInitialize != null)
        {
            await beforeInitialize();
        }

        // The start document is fetched for this client from the service and posted back unchanged
        // to initialize it.
        var start = await host.Get<Document>(HttpMethod.Get, $"transactions/document/{client.UniqueClientId}/start");
        var response = await host.Send(HttpMethod.Post, "management/clients/initialize", start);
        // The response body becomes the failure message, so a refused initialization shows the
        // service's reason.
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        // A 204 carries no body, so null is returned instead of parsing an empty string.
        return response.StatusCode == HttpStatusCode.NoContent ? null : JObject.Parse(await response.Content.ReadAsStringAsync()).ToObject<FiscalResponse>();
    }

    /// <summary>PUT transactions/createDocument, its number and start time into the receipt, POST transactions/validateDocument (no errors), POST transactions/storeDocument.</summary>
    public static async Task<FiscalResponse> Store(ServiceHost host, Guid clientId, decimal gross, decimal net, int vatId, decimal vatPercent, Action<Document>? change = null)
    {
        var receipt = ServiceHost.NewReceipt(clientId);
        // The receipt is cut to one position. The tuple after this sets tax to gross minus net and
        // the base values equal to the actual ones, so no discount applies; 3.50 and 2.94 give
        // 0.56 tax.
        receipt.PositionCount = 1;
        var item = (DocumentPositionItem)receipt.Positions[0];
        (item.VatIdentification, item.VatPercent, item.GrossValue, item.NetValue, item.TaxValue, item.BaseGrossValue, item.BaseNetValue) = (vatId, vatPercent, gross, net, gross - net, gross, net);
        // Paying exactly the gross keeps the payments equal to the receipt total.
        receipt.Payments[0].Amount = gross;
        // The createDocument response is applied before the change hook runs, so a hook sees the
        // number and start time it set and may overwrite them.
        receipt.SetFiscalResponse(await host.Get<FiscalResponse>(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={clientId}&documentType=Receipt"));
        change?.Invoke(receipt);
        // Validation must report no errors before storing, so a bad hook fails here with the error
        // list rather than at storeDocument.
        Assert.Empty(await host.Get<List<DocumentValidationError>>(HttpMethod.Post, "transactions/validateDocument", receipt));
        return await host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt);
    }

    /// <summary>
    /// Sets a cashier whose date is one year back. The Denmark and Norway tests pass this as the
    /// change hook.
    /// </summary>
    public static void WithCashier(Document receipt) => receipt.User = new User("1", "Cashier", "Anna", "Hansen", DateTimeOffset.Now.AddYears(-1));

    /// <summary>A French client (NF525) of store 00012 with the company's identifications.</summary>
    public static FiscalClient France()
    {
        // The store number is a string, so its leading zeros reach the service.
        var client = Client(FiscalCountry.France, new ClientConfigurationFrance { CertificateNumber = "0042", CertifiedVersions = "6.0" }, "00012");
        (client.LegalForm, client.Capital) = ("SAS", 10000m);
        client.CompanyAddress = new Address { Street = "Rue de Rivoli", StreetNumber = "1", PostalCode = "75001", City = "Paris", CountryCode = "FR" };
        client.CashRegister.Software = new Software { Brand = "TestPos", Version = "6.0" };
        // Four identifications are given: VAT number, business number, statistical classification
        // and commercial register number.
        client.CompanyIdentification = new[]
        {
            new CompanyIdentification { Type = IdentificationType.VatNumber, Identification = "FR12345678901" },
            new CompanyIdentification { Type = IdentificationType.BusinessIdenticationNumber, Identification = "123456789" },
            new CompanyIdentification { Type = IdentificationType.StatisticalClassification, Identification = "5610A" },
            new CompanyIdentification { Type = IdentificationType.CommercialRegisterNumber, Identification = "RCS Paris 123456789" }
        };
        return client;
    }

    /// <summary>Creates the French client, its signing certificate uploaded (POST management/clients/{id}/certificate) before it is initialized.</summary>
    public static Task CreateFrance(ServiceHost host, FiscalClient client, X509Certificate2 certificate) => Create(host, client, async () =>
    {
        // The certificate is exported as PFX under a password that is also sent in the pfxPassword
        // header, so the service can open the file.
        var file = new ByteArrayContent(certificate.Export(X509ContentType.Pfx, "pw"));
        file.Headers.ContentType = new MediaTypeHeaderValue("application/x-pkcs12");
        // Sent on host.Http with the full /api/v1 path, as a multipart body whose file field is
        // pfxFile.
        using var upload = new HttpRequestMessage(HttpMethod.Post, $"/api/v1/management/clients/{client.UniqueClientId}/certificate")
        {
            Content = new MultipartFormDataContent { { file, "pfxFile", "client.pfx" } }
        };
        upload.Headers.Add("pfxPassword", "pw");
        // A non-200 answer fails the hook, and with it Create, before initialization.
        Assert.Equal(HttpStatusCode.OK, (await host.Http.SendAsync(upload)).StatusCode);
    });

    /// <summary>A Portuguese client that only exports SAF-T PT, with the company's identifications.</summary>
    public static FiscalClient Portugal()
    {
        var client = Client(FiscalCountry.Portugal, new ClientConfigurationPortugal
        {
            SupportOnlySafTExport = true, ProgramType = ProgramType.InvoicingAndReceipts, SoftwareCertificateNumber = 9999, NifSoftwareProducer = "999999990"
        });
        var address = new Address { Street = "Rua Augusta", StreetNumber = "1", PostalCode = "1100-048", City = "Lisboa", CountryCode = "PRT" };
        (client.FiscalRegion, client.FiscalYearStartMonth, client.PlatformType, client.CompanyAddress, client.StoreAddress) = ("Portugal", 1, PlatformType.DotNET, address, address);
        client.CashRegister.Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" };
        // The VAT number carries the PT prefix, while the tax, business and SAF-T identifications
        // use the bare nine digits. The ten-digit test later changes the tax number.
        client.CompanyIdentification = new[] { IdentificationType.VatNumber, IdentificationType.TaxNumber, IdentificationType.BusinessIdenticationNumber, IdentificationType.Saftpt }
            .Select(t => new CompanyIdentification { Type = t, Identification = t == IdentificationType.VatNumber ? "PT501964843" : "501964843" }).ToArray();
        return client;
    }

    /// <summary>The receipt as the point of sale's invoice FS A-{number}, with its hash and ATCUD.</summary>
    public static Action<Document> PortugueseInvoice(int number, string hash) => receipt =>
    {
        // The same number goes into the document id and the ATCUD suffix, so FS A-1 pairs with
        // ABCD1234-1.
        receipt.DocumentId = $"FS A-{number}";
        // The tuple after this gives the item an ISO quantity unit and a serial number.
        var item = (DocumentPositionItem)receipt.Positions[0];
        (item.QuantityUnit.IsoCode, item.ItemSerialNumber) = (QuantityUnitIsoCode.Quantity, "SN-4711");
        // AdditionalFields is replaced whole: the given hash, a hash control of 1, the ATCUD and
        // document type FS.
        receipt.AdditionalFields = new Dictionary<string, string>
        {
            [PortugalDocumentAdditionalFields.Hash] = hash, [PortugalDocumentAdditionalFields.HashControl] = "1",
            [PortugalDocumentAdditionalFields.ATCUD] = $"ABCD1234-{number}", [PortugalDocumentAdditionalFields.FiscalDocumentType] = "FS"
        };
    };

    /// <summary>
    /// A client created with the cloud (POST management/clients/withCloud), connected (POST management/cloud/connect)
    /// and initialized; the public key of the certificate the fiscal cloud stand-in issued to it.
    /// </summary>
    public static async Task<(FiscalClient Client, RSA Key)> CreateWithCloud(ServiceHost host, FiscalCloudStandIn cloud, FiscalCountry country, IFiscalImplementationConfiguration configuration, string currency, string countryCode, params (IdentificationType, string)[] identifications)
    {
        // Starts from Client, then overrides what the cloud route needs.
        var client = Client(country, configuration);
        var address = new Address { Street = "Main street", StreetNumber = "1", PostalCode = "1000", City = "City", CountryCode = countryCode };
        // the Norwegian module runs only for test clients (BETA)
        (client.TestClient, client.PlatformType, client.FiscalYearStartMonth, client.CompanyAddress, client.StoreAddress) = (country == FiscalCountry.Norway, PlatformType.DotNET, 1, address, address);
        // A new CashRegister replaces the one from Client, with the given currency instead of EUR.
        client.CashRegister = new CashRegister { CurrencyIsoCode = currency, Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" } };
        client.CompanyIdentification = identifications.Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray();
        // The withCloud route answers with the client's id, which must match the GUID sent.
        Assert.Equal(client.UniqueClientId, await host.Get<Guid>(HttpMethod.Post, "management/clients/withCloud", new
        {
            FiscalClient = client, Licenses = new[] { "GetConfiguration" }, CloudApiKey = FiscalCloudStandIn.Key, CloudApiSecret = FiscalCloudStandIn.Secret
        }));
        host.Clients.Add(client.UniqueClientId);
        // The cloud secret is posted as the body, and the key is sent as a query parameter.
        await host.Get<string>(HttpMethod.Post, $"management/cloud/connect?clientId={client.UniqueClientId}&cloudApiKey={FiscalCloudStandIn.Key}", FiscalCloudStandIn.Secret);
        var start = await host.Get<Document>(HttpMethod.Get, $"transactions/document/{client.UniqueClientId}/start");
        await host.Get<FiscalResponse>(HttpMethod.Post, "management/clients/initialize", start);

        // The certificate issued to this terminal is read from the cloud's state. Its PFX is
        // base64, and its password is decrypted with
        // FiscalCloudServer.ExternalCertificateKeySecret for this client id.
        var issued = cloud.State.Terminals[client.UniqueClientId].Certificates[""];
        using var certificate = X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(issued.CertificatePfx),
            PasswordEncryption.DecryptPasswordString(issued.PrivateKeySecretEncrypted, FiscalCloudServer.ExternalCertificateKeySecret(client.UniqueClientId)));
        // Only the RSA public key is returned, and the tests verify receipt signatures with it.
        return (client, certificate.GetRSAPublicKey()!);
    }
}

[Collection("service")]
public class GermanyServiceTests
{
    private readonly ServiceHost _host;

    /// <summary>
    /// ServiceHost comes from the "service" collection, so this class runs against the same host as
    /// the other service tests.
    /// </summary>
    public GermanyServiceTests(ServiceHost host) => _host = host;

    [Fact]
    public async Task Germany_receipt_through_the_service_is_signed_by_the_test_tse()
    {
        var address = new Address { Street = "Hauptstraße", StreetNumber = "1", PostalCode = "10115", City = "Berlin", CountryCode = "DEU" };
        var client = CountryJobs.Client(FiscalCountry.Germany, new ClientConfigurationGermany { PrimaryTse = new TseConfiguration { TseDriver = TseDriver.TestTse } });
        (client.CompanyAddress, client.StoreAddress, client.StoreName) = (address, address, "Filiale Mitte");
        client.CompanyIdentification = new[] { new CompanyIdentification { Type = IdentificationType.TaxNumber, Identification = "1123456789" } };
        client.CashRegister = new CashRegister { CurrencyIsoCode = "EUR", Brand = "NorleZo", Modelname = "Kasse 1" };
        await CountryJobs.Create(_host, client);

        var response = await CountryJobs.Store(_host, client.UniqueClientId, 3.5m, 2.94m, 1, 19);

        Assert.Equal(FiscalCountry.Germany, response.FiscalCountry);
        // A positive signature counter shows the TSE signed this receipt.
        Assert.True(response.TseSignatureCounter() > 0);
        // The QR text must start with the client id 1-{terminal}, then the 3.50 gross in the first
        // of five amount fields and again with the payment, then the fiscalisation number. It must
        // end with the algorithm, the time format, the signature and the TSE public key taken from
        // the response.
        Assert.StartsWith($"V0;1-{client.TerminalNumber};Kassenbeleg-V1;Beleg^3.50_0.00_0.00_0.00_0.00^3.50:Bar;{response.FiscalisationDocumentNumber};", response.QrCode);
        Assert.EndsWith($";ecdsa-plain-SHA256;unixTime;{response.Signature};{response.TsePublicKey()}", response.QrCode);
        // The TSE must list exactly one client, the same store-and-terminal id that appears in the
        // QR text.
        Assert.Equal(new[] { $"1-{client.TerminalNumber}" }, await _host.Get<string[]>(HttpMethod.Get, $"management/germany/{client.UniqueClientId}/tse/listClients"));
    }
}

[Collection("service")]
public class PortugalServiceTests
{
    private readonly ServiceHost _host;

    public PortugalServiceTests(ServiceHost host) => _host = host;

    [Fact]
    public async Task Portugal_receipt_through_the_service_carries_the_registers_hash_and_atcud()
    {
        var client = CountryJobs.Portugal();
        await CountryJobs.Create(_host, client);

        // The hook makes this invoice FS A-1 with a fixed hash. The response must echo that hash
        // and the ATCUD unchanged.
        var response = await CountryJobs.Store(_host, client.UniqueClientId, 12.3m, 10m, 1, 23, CountryJobs.PortugueseInvoice(1, "aGFzaA=="));

        Assert.Equal(FiscalCountry.Portugal, response.FiscalCountry);
        Assert.Equal("FS A-1", response.InvoiceNo());
        Assert.Equal("aGFzaA==", response.AdditionalFields[PortugalDocumentAdditionalFields.Hash]);
        Assert.Equal("ABCD1234-1", response.AdditionalFields[PortugalDocumentAdditionalFields.ATCUD]);
        // The register id joins Client's default store number 1 with the terminal number.
        Assert.Equal($"1-{client.TerminalNumber}", response.CashRegisterId);
    }

    [Fact]
    public void Portugal_tax_number_of_ten_digits_is_refused()
    {
        var client = CountryJobs.Portugal();
        // Only the tax number gets ten digits; the other identifications keep nine.
        client.CompanyIdentification.Single(c => c.Type == IdentificationType.TaxNumber).Identification = "5019648431";
        // Checked through ValidateClient directly, without the service, by matching the error
        // text.
        Assert.Contains(TrustedFiscalModule.GetFiscalCountryProperties(FiscalCountry.Portugal).ValidateClient(client), e => e.ErrorText.Contains("exact 9 digits"));
    }

    [Fact]
    public void Portugal_wse_password_is_stored_encrypted()
    {
        var (clientId, configuration) = (Guid.NewGuid(), new ClientConfigurationPortugal { WsePassword = "wse-secret" });
        // Encrypting twice must still leave the value encrypted only once: a single decryption
        // with the same client id returns the plain password.
        configuration.Encrypt(clientId);
        configuration.Encrypt(clientId);

        Assert.True(PasswordEncryption.IsEncryptedPasswordString(configuration.WsePassword));
        Assert.Equal("wse-secret", ConfigurationProviderBase.DecryptString(clientId, configuration.WsePassword));
    }
}

/// <summary>
/// Denmark and Norway sign with the certificate the vendor cloud hands out when the client is initialized: the client
/// is created with the cloud (POST management/clients/withCloud), connected (POST management/cloud/connect), then
/// initialized; the fiscal cloud stand-in issues the certificate.
/// </summary>
[Collection("service")]
public class DenmarkNorwayServiceTests : IClassFixture<FiscalCloudStandIn>
{
    private readonly ServiceHost _host;
    private readonly FiscalCloudStandIn _cloud;

    /// <summary>
    /// xUnit creates the cloud fixture once for this class and shares it between both tests, and
    /// each test creates its own client on it.
    /// </summary>
    public DenmarkNorwayServiceTests(ServiceHost host, FiscalCloudStandIn cloud) => (_host, _cloud) = (host, cloud);

    [Fact]
    public async Task Denmark_receipts_through_the_service_are_chained_and_signed_with_the_cloud_certificate()
    {
        var (client, key) = await CountryJobs.CreateWithCloud(_host, _cloud, FiscalCountry.Denmark, new ClientConfigurationDenmark(), "DKK", "DNK",
            (IdentificationType.BusinessIdenticationNumber, "12345678"), (IdentificationType.VatNumber, "DK12345678"), (IdentificationType.FID, "12345678"));
        // The status must be Initialized after the connect and initialize steps in
        // CreateWithCloud.
        Assert.Equal(FiscalClientState.Initialized, (await _host.Get<FiscalClientStatus>(HttpMethod.Get, $"information/client/{client.UniqueClientId}/status")).State);

        // The two receipts are chained: the second's signed data must begin with the first
        // receipt's signature.
        var first = await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, CountryJobs.WithCashier);
        var second = await CountryJobs.Store(_host, client.UniqueClientId, 50m, 40m, 1, 25, CountryJobs.WithCashier);

        Assert.Equal(FiscalCountry.Denmark, second.FiscalCountry);
        // A number of 2 shows both receipts were numbered in sequence on this client.
        Assert.Equal("2", second.FiscalDocumentNumber);
        var signedData = (string)second.AdditionalFields["SignedData"];
        Assert.StartsWith(first.Signature + ";", signedData);
        // The tail holds document number 2, gross 50.00 and net 40.00, each with two decimals.
        Assert.EndsWith(";2;50.00;40.00", signedData);
        // Verified with the issued certificate's public key over the UTF-8 signed text, using RSA
        // PKCS#1 v1.5 with SHA-1.
        Assert.True(key.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(second.Signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    }

    [Fact]
    public async Task Norway_receipts_through_the_service_are_chained_and_signed_with_the_cloud_certificate()
    {
        var (client, key) = await CountryJobs.CreateWithCloud(_host, _cloud, FiscalCountry.Norway, new ClientConfigurationNorway(), "NOK", "NOR",
            (IdentificationType.BusinessIdenticationNumber, "987654321"), (IdentificationType.VatNumber, "NO987654321MVA"));
        // Filled by the hook, so the second receipt's BookDate can be read after it is stored.
        Document second = null!;

        var first = await CountryJobs.Store(_host, client.UniqueClientId, 125m, 100m, 1, 25, CountryJobs.WithCashier);
        // The second receipt uses VAT id 2 at 15%: 115 gross over 100 net.
        var response = await CountryJobs.Store(_host, client.UniqueClientId, 115m, 100m, 2, 15, receipt => { CountryJobs.WithCashier(receipt); second = receipt; });

        Assert.Equal(FiscalCountry.Norway, response.FiscalCountry);
        Assert.Equal("2", response.FiscalDocumentNumber);
        // BookDate is converted to Oslo time, and its date and time of day go into the expected
        // raw data.
        var oslo = TimeZoneInfo.ConvertTime(second.BookDate, TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo")).DateTime;
        // Rebuilt from the first signature, number 2 and the 115/100 amounts, the text must verify
        // against the response signature under the same scheme as Denmark.
        var rawData = NorwaySignatureRawData.Build(first.Signature, oslo.Date, oslo.TimeOfDay, 2, 115m, 100m);
        Assert.True(key.VerifyData(Encoding.UTF8.GetBytes(rawData), Convert.FromBase64String(response.Signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    }
}
