/*
 * Runs the fiscal service in-process and drives its REST routes over HTTP. ServiceHost builds the
 * web host through ProgramServiceBase with in-memory settings and a temporary drop folder for the
 * file interface, and hosts it on a TestServer. It provides helpers that create NoFiscalisation
 * clients and one-position receipts, and its Dispose deletes those clients through the API before
 * removing their local data. ServiceTests receives a ServiceHost through its constructor and
 * belongs to the "service" collection. Each test creates its own client, so the tests share the
 * server but not their data. Most calls go through Get, which fails on a non-success status; the
 * error-path tests use Send and check the status code themselves.
 */
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.FiscalService;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.CertificateStore;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.ClientStatus;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The service's host as the program builds it (ProgramServiceBase: WebHostBuilder + UseStartup&lt;Startup&gt;), its
/// settings in memory, on the test server.
/// </summary>
public sealed class ServiceHost : ProgramServiceBase, IDisposable
{
    /// <summary>
    /// A per-host unique folder watched by the service's file interface; ConfigBuilder hands it
    /// over as FileSystemInterfacePath, and Dispose deletes it.
    /// </summary>
    public readonly string DropFolder = Path.Combine(Path.GetTempPath(), "drop-" + Guid.NewGuid().ToString("N"));
    public readonly TestServer Server;
    public readonly HttpClient Http;
    /// <summary>
    /// Ids whose server-side client and local data folder Dispose removes; tests may add ids they
    /// touch without creating them.
    /// </summary>
    public readonly List<Guid> Clients = new();

    public ServiceHost()
    {
        // These folders are created before the host is built, so they exist when it starts;
        // "Config" is relative to the current directory.
        Directory.CreateDirectory("Config");
        Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "wwwroot"));
        Directory.CreateDirectory(DropFolder);
        // Built by the base class's builder with no command-line arguments; the two overrides
        // below add the settings and the Startup class.
        Server = new TestServer(_BuildWebHost(Array.Empty<string>()));
        // The static certificate store points at the server's own instance, so code using the
        // static accessor works on the same store as the hosted services.
        StaticTrustedCertificateStore.TrustedCertificateStore = Server.Services.GetRequiredService<ITrustedCertificateStore>();
        // This client's requests go to the in-memory test server, not to a network port.
        Http = Server.CreateClient();
    }

    protected override ConfigurationBuilder ConfigBuilder(ConfigurationBuilder builder)
    {
        // In-memory settings supply the log name, the port number and the drop folder, so no
        // settings file is needed.
        builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["AppSettings:LogName"] = "NorleZo Fiscal Service",
            ["AppSettings:Portnumber"] = "7678",
            ["AppSettings:FileSystemInterfacePath"] = DropFolder
        });
        return builder;
    }

    protected override IWebHostBuilder WebHostBuilder(IWebHostBuilder builder) => builder.UseStartup<Startup>();

    /// <summary>
    /// Every route is prefixed with /api/v1/; a body is serialized with Newtonsoft.Json as UTF-8
    /// JSON, and a null body sends no content. The response is returned unchecked.
    /// </summary>
    public Task<HttpResponseMessage> Send(HttpMethod method, string route, object? body = null) =>
        Http.SendAsync(new HttpRequestMessage(method, "/api/v1/" + route)
        {
            Content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
        });

    public async Task<T> Get<T>(HttpMethod method, string route, object? body = null)
    {
        var response = await Send(method, route, body);
        var text = await response.Content.ReadAsStringAsync();
        // On failure the message names the method, route, numeric status and response body, so the
        // server's error shows up in the test output.
        Assert.True(response.IsSuccessStatusCode, $"{method} {route}: {(int)response.StatusCode} {text}");
        // For T of string the raw body is returned without JSON parsing; any other type is
        // deserialized with Newtonsoft.Json.
        return typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text)!;
    }

    /// <summary>
    /// Each call gets new client and license GUIDs, so clients never collide; the VAT
    /// identification is what the status test expects back.
    /// </summary>
    public static FiscalClient NewClient() => new FiscalClient
    {
        UniqueClientId = Guid.NewGuid(),
        LicenseConsumerId = Guid.NewGuid(),
        FiscalCountry = FiscalCountry.NoFiscalisation,
        CompanyName = "Test company",
        CompanyIdentification = new[] { new CompanyIdentification { Type = CompanyIdentification.IdentificationType.VatNumber, Identification = "ATU12345678" } },
        StoreNumber = "1",
        TerminalNumber = "1",
        CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
        FiscalModulImplementationConfiguration = new ClientConfigurationNoFiscalisation()
    };

    /// <summary>A client without fiscalisation, created (PUT management/clients) and initialized with its start document.</summary>
    public async Task<Guid> CreateClient(FiscalClient? client = null)
    {
        // A caller-prepared client is used as given; otherwise a default one is made.
        client ??= NewClient();
        await CountryJobs.Create(this, client);
        return client.UniqueClientId;
    }

    /// <summary>
    /// One cash-paid position: net and gross are both 3.5 at 0 % VAT, so the payment of 3.5 matches
    /// the position total. The DocumentId gets a fresh 8-character hex suffix.
    /// </summary>
    public static Document NewReceipt(Guid clientId) => new Document
    {
        UniqueClientId = clientId,
        DocumentGuid = Guid.NewGuid(),
        DocumentType = DocumentType.Receipt,
        DocumentId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 8),
        DocumentNumber = "1",
        BookDate = DateTimeOffset.Now,
        CreateDate = DateTimeOffset.Now,
        User = new User("1", "Cashier"),
        Positions = new List<DocumentPositionBase>
        {
            new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Coffee", Quantity = 1, QuantityUnit = new QuantityUnit("pcs"),
                VatIdentification = 0, VatPercent = 0, NetValue = 3.5m, GrossValue = 3.5m, TaxValue = 0, BaseNetValue = 3.5m, BaseGrossValue = 3.5m,
                BusinessTransactionType = BusinessTransactionType.Revenue }
        },
        Payments = new List<DocumentPayment>
        {
            new DocumentPayment { Amount = 3.5m, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" }
        }
    };

    public void Dispose()
    {
        // The clients are deleted through the API first, because after Server.Dispose further
        // requests would not be served.
        foreach (var client in Clients)
            Send(HttpMethod.Delete, $"management/clients/{client}").Wait();
        Http.Dispose();
        Server.Dispose();
        Directory.Delete(DropFolder, true);
        // Each client id is mapped to its local data folder, and only existing folders are
        // deleted, since Directory.Delete throws on a missing one.
        foreach (var client in Clients.Select(TrustedFiscalModule.GetStaticStandardLocalClientDataPath).Where(Directory.Exists))
            Directory.Delete(client, true);
    }
}

/// <summary>
/// The service's routes in-process, one test per route family, then the error paths the global exception handler maps.
/// </summary>
[Collection("service")]
public class ServiceTests
{
    private readonly ServiceHost _host;

    public ServiceTests(ServiceHost host) => _host = host;

    [Fact]
    public async Task ClientsAreCreatedListedAndRead()
    {
        var clientId = await _host.CreateClient();

        Assert.Contains(await _host.Get<List<FiscalClient>>(HttpMethod.Get, "management/clients"), c => c.UniqueClientId == clientId);
        var client = await _host.Get<FiscalClient>(HttpMethod.Get, $"management/clients/{clientId}");
        Assert.Equal(FiscalCountry.NoFiscalisation, client.FiscalCountry);
        Assert.Equal("Test company", client.CompanyName);
    }

    [Fact]
    public async Task ReceiptIsCreatedStoredAndReadBack()
    {
        var clientId = await _host.CreateClient();
        // A PUT to createDocument for a receipt must return a fiscal response before anything is
        // stored.
        Assert.NotNull(await _host.Get<FiscalResponse>(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={clientId}&documentType=Receipt"));

        var receipt = ServiceHost.NewReceipt(clientId);
        Assert.NotNull(await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt));

        // The stored receipt is read back once by its GUID and once by its DocumentId; both must
        // lead to the same document.
        var stored = await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/{receipt.DocumentGuid}");
        Assert.Equal(receipt.DocumentId, stored.DocumentId);
        Assert.Equal(3.5m, Assert.Single(stored.Payments).Amount);
        Assert.Equal(receipt.DocumentGuid, (await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/id/{receipt.DocumentId}")).DocumentGuid);

        // The QR endpoint returns the image as base64 text; a PNG file always starts with 0x89
        // followed by "PNG".
        var png = Convert.FromBase64String(await _host.Get<string>(HttpMethod.Get, "transactions/getQrCodeBase64?data=" + receipt.DocumentGuid));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
    }

    [Fact]
    public async Task ClosingBooksAndClosesTheCashPoint()
    {
        var clientId = await _host.CreateClient();
        var cash = new List<Payment> { new Payment { Amount = 100m, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" } };
        // Before any closing, lastClosing answers 204 No Content instead of a date.
        Assert.Equal(HttpStatusCode.NoContent, (await _host.Send(HttpMethod.Get, $"closing/{clientId}/lastClosing")).StatusCode);

        await _host.Get<FiscalResponse>(HttpMethod.Post, $"closing/{clientId}/book/openingStock?userId=1&userCaption=Cashier", cash);
        var receipt = ServiceHost.NewReceipt(clientId);
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt);
        // The same list is reused; each request serializes it when sent, so changing the amount
        // afterwards does not touch earlier bookings.
        cash[0].Amount = -20m;
        await _host.Get<FiscalResponse>(HttpMethod.Put, $"closing/{clientId}/book/cashLift?userId=1&userCaption=Cashier&isStockAmount=false", cash);
        cash[0].Amount = -0.5m;
        await _host.Get<FiscalResponse>(HttpMethod.Put, $"closing/{clientId}/book/cashDifference?userId=1&userCaption=Cashier&reason=count", cash);
        // Cash stock traced through the bookings: 100 opening + 3.5 receipt − 20 lift − 0.5
        // difference = 83, in a single cash entry.
        Assert.Equal(83m, Assert.Single(await _host.Get<List<Payment>>(HttpMethod.Get, $"closing/{clientId}/actualStock")).Amount);

        await _host.Get<FiscalResponse>(HttpMethod.Post, $"closing/{clientId}/cashpointClose?userId=1&userCaption=Cashier");
        Assert.NotNull(await _host.Get<DateTimeOffset?>(HttpMethod.Get, $"closing/{clientId}/lastClosing"));
        // the closing moves the day's documents out of the open store into its archive
        Assert.Null(await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/{receipt.DocumentGuid}"));
        // With daysBack=1 the lookup also searches the archive, where the closing moved the
        // receipt.
        Assert.Equal(receipt.DocumentId, (await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/{receipt.DocumentGuid}?daysBack=1")).DocumentId);
    }

    [Fact]
    public void InvertedCashPaymentStaysCash()
    {
        // Inverting a reversal negates the amount (20 → −20) but must keep IsCash.
        var reversal = new Payment { Amount = 20m, IsCash = true, PaymentType = PaymentType.Cash, CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" }.Invert();
        Assert.Equal(-20m, reversal.Amount);
        Assert.True(reversal.IsCash);
    }

    [Fact]
    public async Task TaxPositionOffByOneCentIsStoredAndOffByOneEuroIsRefused()
    {
        var clientId = await _host.CreateClient();
        var receipt = ServiceHost.NewReceipt(clientId);
        // The tax position's gross is 3.51 against the position's 3.5, a one-cent gap that storing
        // accepts.
        receipt.TaxPositions = new List<DocumentTaxPosition> { new DocumentTaxPosition { VatIdentification = 0, GrossAmount = 3.51m, NetAmount = 3.5m } };
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt);

        receipt = ServiceHost.NewReceipt(clientId);
        // A gross of 4.5 against 3.5 is a one-euro gap, which storing refuses with 422.
        receipt.TaxPositions = new List<DocumentTaxPosition> { new DocumentTaxPosition { VatIdentification = 0, GrossAmount = 4.5m, NetAmount = 3.5m } };
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await _host.Send(HttpMethod.Post, "transactions/storeDocument", receipt)).StatusCode);
    }

    [Fact]
    public async Task InformationTellsVersionCountryVatAndStatus()
    {
        var clientId = await _host.CreateClient();
        Assert.NotNull(await _host.Get<Version>(HttpMethod.Get, "information/version"));
        var properties = await _host.Get<JObject>(HttpMethod.Get, "information/countryProperties?fiscalCountry=NoFiscalisation");
        // Property names are matched without regard to case, so the check does not depend on how
        // the service cases its JSON.
        Assert.Equal(FiscalCountry.NoFiscalisation, properties.GetValue("FiscalCountry", StringComparison.OrdinalIgnoreCase)!.ToObject<FiscalCountry>());
        Assert.NotNull(await _host.Get<List<Vat>>(HttpMethod.Get, $"information/client/{clientId}/supportedVatDefinitions"));

        var status = await _host.Get<FiscalClientStatus>(HttpMethod.Get, $"information/client/{clientId}/status");
        // The status reports the VAT number taken from the client's VAT identification.
        Assert.Equal("ATU12345678", status.VatNumber);
        Assert.Equal(FiscalCountry.NoFiscalisation, status.FiscalCountry);

        var withoutIdentification = ServiceHost.NewClient();
        withoutIdentification.CompanyIdentification = null;
        // A client without any company identification can still be created, and its status reports
        // a null VAT number.
        Assert.Null((await _host.Get<FiscalClientStatus>(HttpMethod.Get, $"information/client/{await _host.CreateClient(withoutIdentification)}/status")).VatNumber);
    }

    [Fact]
    public async Task ValidationErrorsAreReturned()
    {
        var invalid = ServiceHost.NewClient();
        invalid.StoreNumber = "";
        // The validate route answers successfully with a list of errors: an empty StoreNumber must
        // give at least one, and so must a null one.
        Assert.NotEmpty(await _host.Get<List<JObject>>(HttpMethod.Post, "management/clients/validate", invalid));
        invalid.StoreNumber = null;
        Assert.NotEmpty(await _host.Get<List<JObject>>(HttpMethod.Post, "management/clients/validate", invalid));

        var clientId = await _host.CreateClient();
        var receipt = ServiceHost.NewReceipt(clientId);
        // No positions and a negative payment make the receipt invalid; validation lists errors
        // and storing returns 422.
        receipt.Positions.Clear();
        receipt.Payments[0].Amount = -1m;
        Assert.NotEmpty(await _host.Get<List<JObject>>(HttpMethod.Post, "transactions/validateDocument", receipt));
        var refused = await _host.Send(HttpMethod.Post, "transactions/storeDocument", receipt);
        Assert.Equal(HttpStatusCode.UnprocessableEntity, refused.StatusCode);
    }

    [Fact]
    public async Task UnlicensedDigitalReceiptIsRefusedWith402()
    {
        var clientId = await _host.CreateClient();
        // A multipart form holds a minimal PDF as the "file" part and empty JSON metadata.
        using var form = new MultipartFormDataContent
        {
            { new ByteArrayContent(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n")), "file", "receipt.pdf" },
            { new StringContent("{}"), "receiptMetaData" }
        };
        var response = await _host.Http.PostAsync($"/api/v1/receipts/{clientId}", form);
        // The client has no DigitalReceipt license, so the upload is refused with 402 Payment
        // Required, and the license query returns false.
        Assert.Equal(HttpStatusCode.PaymentRequired, response.StatusCode);
        Assert.False(await _host.Get<bool>(HttpMethod.Get, $"management/clients/{clientId}/licenses/license?licenseId=DigitalReceipt"));
    }

    [Fact]
    public async Task UnknownClientIsNotFound()
    {
        var unknown = Guid.NewGuid();
        _host.Clients.Add(unknown); // asking for it leaves a client data folder: cleaned up with the others
        var response = await _host.Send(HttpMethod.Get, $"transactions/document/{unknown}/start");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        // The error body is JSON that repeats the status code in its StatusCode field.
        Assert.Equal(404, (int)JObject.Parse(await response.Content.ReadAsStringAsync())["StatusCode"]!);
    }

    [Theory]
    [InlineData("DELETE", "management/clients/{0}")]
    [InlineData("GET", "management/clients/recovery/{0}/backup?removeClient=true&filename={1}")]
    public async Task DeletedClientTakesNoMoreReceipts(string method, string route)
    {
        var clientId = await _host.CreateClient();
        await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", ServiceHost.NewReceipt(clientId));

        // {0} is the client id and {1} a URL-escaped temporary file name as the backup target;
        // either route must succeed and remove the client.
        Assert.True((await _host.Send(new HttpMethod(method), string.Format(route, clientId, Uri.EscapeDataString(Path.GetTempFileName())))).IsSuccessStatusCode);

        // After removal, storing for that client returns 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _host.Send(HttpMethod.Post, "transactions/storeDocument", ServiceHost.NewReceipt(clientId))).StatusCode);
    }

    [Fact]
    public async Task DroppedDocumentIsStoredAndAnswered()
    {
        var clientId = await _host.CreateClient();
        var receipt = ServiceHost.NewReceipt(clientId);
        var name = DateTime.Now.ToString("yyyyMMddHHmmssfff");
        // Written as .tmp and then renamed to .request, so the file only gets the request name
        // once its content is complete.
        File.WriteAllText(Path.Combine(_host.DropFolder, name + ".document.tmp"), JsonConvert.SerializeObject(receipt));
        File.Move(Path.Combine(_host.DropFolder, name + ".document.tmp"), Path.Combine(_host.DropFolder, name + ".document.request"));

        var answer = Path.Combine(_host.DropFolder, "response", name + ".document.response");
        var processed = Path.Combine(_host.DropFolder, "processed", name + ".document.request");
        // Polls every 100 ms, for at most 100 rounds (about 10 s), until both the answer and the
        // processed copy of the request exist.
        for (var i = 0; i < 100 && !(File.Exists(answer) && File.Exists(processed)); i++)
            await Task.Delay(100);

        // If no answer appears, the message includes the text of every file in the response
        // folder.
        Assert.True(File.Exists(answer), "no response; error: " + string.Join("", Directory.GetFiles(Path.Combine(_host.DropFolder, "response")).Select(File.ReadAllText)));
        Assert.NotNull(JsonConvert.DeserializeObject<FiscalResponse>(File.ReadAllText(answer)));
        Assert.True(File.Exists(processed));
        // The dropped receipt must also be readable through the API.
        Assert.Equal(receipt.DocumentId, (await _host.Get<Document>(HttpMethod.Get, $"transactions/document/{clientId}/{receipt.DocumentGuid}")).DocumentId);
    }

    [Fact]
    public async Task DroppedDocumentWithAnAlreadyProcessedNameIsAnsweredOnce()
    {
        var clientId = await _host.CreateClient();
        var receipt = ServiceHost.NewReceipt(clientId);
        var name = DateTime.Now.ToString("yyyyMMddHHmmssfff");
        // A processed file with the same name exists before the request is dropped.
        File.WriteAllText(Path.Combine(_host.DropFolder, "processed", name + ".document.request"), "{}");
        File.WriteAllText(Path.Combine(_host.DropFolder, name + ".document.tmp"), JsonConvert.SerializeObject(receipt));
        File.Move(Path.Combine(_host.DropFolder, name + ".document.tmp"), Path.Combine(_host.DropFolder, name + ".document.request"));

        var request = Path.Combine(_host.DropFolder, name + ".document.request");
        // Waits, up to about 10 s, until the service has taken the request file away.
        for (var i = 0; i < 100 && File.Exists(request); i++)
            await Task.Delay(100);

        Assert.False(File.Exists(request));
        Assert.True(File.Exists(Path.Combine(_host.DropFolder, "response", name + ".document.response")));
        // The request is answered with a normal response even though its processed name was taken,
        // and no error file is written.
        Assert.False(File.Exists(Path.Combine(_host.DropFolder, "response", name + ".document.error")));
    }

    [Fact]
    public async Task ConcurrentFirstRequestsOfAClientShareOneModule()
    {
        var clientId = await _host.CreateClient();
        var service = _host.Server.Services.GetRequiredService<ITrustedFiscalModuleService>();
        // The cached module is removed and disposed, so the next calls must create a module again.
        _host.Server.Services.GetRequiredService<ICacheWithStatusReportInvoke>().TryRemove(clientId, out var previous);
        previous?.Dispose();

        // All eight tasks wait at the barrier and then ask at the same moment; LongRunning gives
        // each its own thread, so none waits for the thread pool to grow while the others block.
        using var start = new Barrier(8);
        var modules = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => Task.Factory.StartNew(() =>
        {
            start.SignalAndWait();
            return service.GetTrustedFiscalModule(clientId);
        }, TaskCreationOptions.LongRunning)));

        // Distinct must reduce the eight returned modules to one, meaning all callers got the same
        // instance.
        Assert.Single(modules.Distinct());
    }

    [Fact]
    public void CertificateWithARepeatedSubjectAttributeIsStoredAndFound()
    {
        var folder = Directory.CreateTempSubdirectory("certificates-").FullName;
        try
        {
            // The ephemeral provider keeps its keys in memory only, so the protected files are
            // readable for this store's lifetime.
            var store = new ProtectedCertificateStore(NullLogger<ProtectedCertificateStore>.Instance, folder, new EphemeralDataProtectionProvider());
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            // A self-signed P-256 certificate whose subject repeats OU.
            using var certificate = new CertificateRequest("CN=Till 1, OU=Shop, OU=Fiscal", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

            store.StoreCertificate(certificate.Export(X509ContentType.Pfx, ""), "");

            // The stored certificate is found by its thumbprint exactly once.
            Assert.Single(store.GetCertificateByThumbprint(certificate.Thumbprint));
        }
        finally
        {
            // The temporary folder is deleted even if an assertion failed.
            Directory.Delete(folder, true);
        }
    }
}
