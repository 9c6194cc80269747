using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using FiscalCloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Lithuania;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Tests;

/// <summary>
/// The service as Lithuania runs it: the built program started through stubs/LithuaniaSecurityModule/start-service.sh
/// (as root: a private mount namespace where the security module stand-ins are /dev/ttyS0..) in a scratch folder of its
/// own, on a free port, in Vilnius time; the fiscal cloud with i.EKA (stubs/FiscalCloud) in the test process, i.EKA's
/// demo host reached through the service's HTTPS_PROXY, a relay to the stand-in's proxy that the tests can stop.
/// </summary>
public sealed class LithuaniaService : IDisposable
{
    private const int Sticks = 4;
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "lithuania-" + Guid.NewGuid().ToString("N"));
    private readonly string _certificate;
    private Process _service;

    public LithuaniaService()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "Config"));
        Port = TestClients.FreePort();
        File.WriteAllText(Path.Combine(_folder, "appsettings.json"), $"{{\"AppSettings\":{{\"LogName\":\"NorleZo Fiscal Service\",\"Portnumber\":{Port}}}}}");
        var proxyPort = TestClients.FreePort();
        _certificate = Path.Combine(_folder, "ieka.pem");
        Ieka.StartProxy(proxyPort, Cloud.Port, _certificate);
        IekaRelay = new GermanyTests.Relay(proxyPort);
        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/api/v1/"), Timeout = TimeSpan.FromMinutes(2) };
        Start();
    }

    public FiscalCloudStandIn Cloud { get; } = new();

    internal GermanyTests.Relay IekaRelay { get; }

    public int Port { get; }

    public HttpClient Http { get; }

    public List<Guid> Clients { get; } = new();

    /// <summary>
    /// Ends the service and starts it again (its sticks keep their state): a Lithuanian client's module sends the
    /// queued documents to i.EKA and asks for the answers when it is built, else every five minutes.
    /// </summary>
    public void Restart()
    {
        _Stop();
        Start();
    }

    private void Start([CallerFilePath] string thisFile = "")
    {
#if DEBUG
        const string configuration = "Debug";
#else
        const string configuration = "Release";
#endif
        var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile)!, "..", ".."));
        var start = new ProcessStartInfo(Path.Combine(root, "stubs", "LithuaniaSecurityModule", "start-service.sh"))
        {
            WorkingDirectory = _folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        Enumerable.Range(0, Sticks).ToList().ForEach(i => start.ArgumentList.Add(Path.Combine(_folder, $"stick{i}.json")));
        new[] { "--", "dotnet", Path.Combine(root, "001_NorleZoFiscalService", "bin", configuration, "net10.0", "NorleZo.FiscalService.dll"), "--console" }.ToList().ForEach(start.ArgumentList.Add);
        start.Environment["TZ"] = "Europe/Vilnius";
        start.Environment["NORLEZO_FISCALCLOUD_URL"] = $"http://127.0.0.1:{Cloud.Port}/api/v1/";
        start.Environment["NORLEZO_PRESIGNEDFUNCTION_URL"] = $"http://127.0.0.1:{Cloud.Port}/api/v1/functions/";
        start.Environment["NORLEZO_IOT_HOST"] = $"127.0.0.1:{Cloud.Port}";
        start.Environment["HTTPS_PROXY"] = $"http://127.0.0.1:{IekaRelay.Port}";
        start.Environment["SSL_CERT_FILE"] = _certificate;
        _service = Process.Start(start)!;
        var log = TextWriter.Synchronized(new StreamWriter(Path.Combine(_folder, "service.log"), true) { AutoFlush = true });
        _service.OutputDataReceived += (_, e) => log.WriteLine(e.Data);
        _service.ErrorDataReceived += (_, e) => log.WriteLine(e.Data);
        _service.BeginOutputReadLine();
        _service.BeginErrorReadLine();
        GermanyTests.WaitForPort(Port, TimeSpan.FromMinutes(3));
    }

    public async Task<HttpResponseMessage> Send(HttpMethod method, string route, object body = null) =>
        await Http.SendAsync(new HttpRequestMessage(method, route) { Content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") });

    public async Task<T> Get<T>(HttpMethod method, string route, object body = null)
    {
        var response = await Send(method, route, body);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{method} {route}: {(int)response.StatusCode} {text}");
        return typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text)!;
    }

    private void _Stop()
    {
        _service.Kill(entireProcessTree: true);
        _service.WaitForExit();
        _service.Dispose();
    }

    public void Dispose()
    {
        _Stop();
        IekaRelay.Dispose();
        Cloud.Dispose();
        Directory.Delete(_folder, true);
        Clients.Select(TrustedFiscalModule.GetStaticStandardLocalClientDataPath).Where(Directory.Exists).ToList().ForEach(c => Directory.Delete(c, true));
    }
}

/// <summary>
/// Lithuania through the started service with the security module, i.EKA and receipt engine stand-ins: each test its own
/// client (and stick).
/// </summary>
public class LithuaniaTests : IClassFixture<LithuaniaService>
{
    private static readonly TimeZoneInfo Vilnius = TimeZoneInfo.FindSystemTimeZoneById("Europe/Vilnius");
    private readonly LithuaniaService _service;

    public LithuaniaTests(LithuaniaService service) => _service = service;

    /// <summary>
    /// A test client of a service company configuration, created with the cloud, connected and initialized (the
    /// stick's key pair certified, registered with i.EKA, the start Z report signed and sent); its i.EKA registration.
    /// </summary>
    private async Task<(Guid ClientId, LithuaniaRegistration Registration, FiscalResponse Start)> CreateClient()
    {
        var address = new Address { Street = "Gedimino pr.", StreetNumber = "1", PostalCode = "01103", City = "Vilnius", CountryCode = "LTU" };
        var client = CountryJobs.Client(FiscalCountry.Lithuania, new ClientConfigurationLithuania
        {
            ServiceCompanyId = Guid.NewGuid(),
            LithuaniaTerminalParameter = new LithuaniaTerminalParameter
            {
                AddressId = 155210, CashRegisterSeriesNo = "KA-0007", CashRegisterModelNo = 1201, CertifiedEmployeeId = 5001, SecurityModuleIdentificationNo = Random.Shared.Next(1000, 99999).ToString(),
                SecurityModuleHardwareVersionId = 3, SecurityModuleSoftwareVersionId = 4, CashRegisterHardwareVersionId = 5, CashRegisterSoftwareVersionId = 6, WorkingNameOfCashregister = "Kasa 7",
                CashRegisterAddressName = "Gedimino pr. 1, Vilnius"
            },
            SecuredFields = new SecuredFieldsLithuania { CertifiedVersions = new List<string> { "1.0.0.0" } }
        });
        (client.TestClient, client.PlatformType, client.FiscalYearStartMonth, client.CompanyName, client.CompanyAddress, client.StoreAddress) = (true, PlatformType.DotNET, 1, "UAB Bandymas", address, address);
        client.CompanyIdentification = new[] { (IdentificationType.BusinessIdenticationNumber, "304567891"), (IdentificationType.VatNumber, "LT100009876510") }
            .Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray();
        client.CashRegister.Software = new Software { Brand = "TestPOS", Version = "1.0", SoftwareCompany = "Test Software" };
        Assert.Equal(client.UniqueClientId, await _service.Get<Guid>(HttpMethod.Post, "management/clients/withCloud", new
        {
            FiscalClient = client, Licenses = new[] { "GetConfiguration" }, CloudApiKey = FiscalCloudStandIn.Key, CloudApiSecret = FiscalCloudStandIn.Secret
        }));
        _service.Clients.Add(client.UniqueClientId);
        await Connect(client.UniqueClientId);
        var start = await _service.Get<Document>(HttpMethod.Get, $"transactions/document/{client.UniqueClientId}/start");
        var response = await _service.Get<FiscalResponse>(HttpMethod.Post, "management/clients/initialize", start);
        // the start Z report is dated a second past the certificate's registration at i.EKA: later documents come after it
        await Task.Delay(1500);
        return (client.UniqueClientId, _service.Cloud.State.Terminals[client.UniqueClientId].Lithuania, response);
    }

    private Task Connect(Guid clientId) => _service.Get<string>(HttpMethod.Post, $"management/cloud/connect?clientId={clientId}&cloudApiKey={FiscalCloudStandIn.Key}", FiscalCloudStandIn.Secret);

    /// <summary>
    /// A cash receipt of one item (or a return when negative) at the VAT rate, booked now in Vilnius time.
    /// </summary>
    private static Document Receipt(Guid clientId, decimal gross, int vatId = 1, decimal vatPercent = 21)
    {
        var receipt = ServiceHost.NewReceipt(clientId);
        (receipt.BookDate, receipt.CreateDate, receipt.ApplicationVersion, receipt.PositionCount) = (TimeZoneInfo.ConvertTime(DateTimeOffset.Now, Vilnius), TimeZoneInfo.ConvertTime(DateTimeOffset.Now, Vilnius), "1.0", 1);
        var item = (DocumentPositionItem)receipt.Positions[0];
        var net = Math.Round(gross / (1 + vatPercent / 100), 2);
        (item.Quantity, item.VatIdentification, item.VatPercent, item.GrossValue, item.NetValue, item.TaxValue, item.BaseGrossValue, item.BaseNetValue) = (Math.Sign(gross), vatId, vatPercent, gross, net, gross - net, gross, net);
        receipt.Payments[0].Amount = gross;
        return receipt;
    }

    /// <summary>
    /// A document of cash moved in or out of the drawer: one booking of the transaction type, paid in cash.
    /// </summary>
    private static Document CashMovement(Guid clientId, DocumentType type, BusinessTransactionType transaction, decimal gross)
    {
        var document = Receipt(clientId, gross, 10, 0);
        document.DocumentType = type;
        document.Positions = new List<DocumentPositionBase>
        {
            new DocumentPositionBooking { PositionNumber = 0, Caption = type.ToString(), BusinessTransactionType = transaction, VatIdentification = 10, GrossValue = gross, NetValue = gross }
        };
        document.Payments[0].UniqueReadablePaymentIdentifier = "CashMovement";
        return document;
    }

    private async Task<HttpResponseMessage> Store(Document document)
    {
        document.FiscalDocumentStartTime = (await _service.Get<FiscalResponse>(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={document.UniqueClientId}&documentType={document.DocumentType}")).FiscalDocumentStartTime;
        return await _service.Send(HttpMethod.Post, "transactions/storeDocument", document);
    }

    private async Task<FiscalResponse> Stored(Document document)
    {
        var response = await Store(document);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, text);
        return JsonConvert.DeserializeObject<FiscalResponse>(text)!;
    }

    private static string Authcom(Guid clientId, string folder) => Path.Combine(TrustedFiscalModule.GetStaticStandardLocalClientDataPath(clientId), "authcom", folder);

    private static int Files(Guid clientId, string folder, string pattern) => Directory.Exists(Authcom(clientId, folder)) ? Directory.GetFiles(Authcom(clientId, folder), pattern).Length : 0;

    /// <summary>
    /// Restarts the service and connects the client (its module sends the queued documents and asks for i.EKA's answers
    /// when it is built, else every five minutes) until every document is sent (the queue is empty), then until every
    /// answer is in (nothing waits in sent).
    /// </summary>
    private async Task Upload(Guid clientId)
    {
        foreach (var (folder, pattern) in new[] { ("queue", "*.raw"), ("sent", "*") })
        {
            for (var i = 0; i < 3 && Files(clientId, folder, pattern) > 0; i++)
            {
                _service.Restart();
                await Connect(clientId);
                for (var wait = 0; wait < 40 && Files(clientId, folder, pattern) > 0; wait++)
                {
                    await Task.Delay(250);
                }
            }

            Assert.Equal(0, Files(clientId, folder, pattern));
        }
    }

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 60 && !done(); i++)
        {
            await Task.Delay(500);
        }

        Assert.True(done(), "timed out");
    }

    [Fact]
    public async Task Receipts_signed_by_the_stick_are_uploaded_to_iEKA_and_their_states_answered()
    {
        var (clientId, registration, start) = await CreateClient();
        // the start Z report: signed by the stick, taken by i.EKA as the cash register's first fiscal day document
        Assert.Equal(registration.CashRegisterRegistrationNo, start.CashRegisterId);
        Assert.Equal("fiscalDay", registration.IekaDocuments[1].Kind);
        Assert.Equal(start.AdditionalFields["DocumentHash"].ToString(), Convert.ToBase64String(registration.IekaDocuments[1].Hash));

        var receipts = new[] { Receipt(clientId, 3.50m), Receipt(clientId, 12.10m, 2, 9) };
        var responses = new List<FiscalResponse>();
        foreach (var receipt in receipts)
        {
            responses.Add(await Stored(receipt));
        }

        Assert.Equal(new[] { 2, 3 }, responses.Select(r => r.FiscalisationDocumentNumber));
        Assert.All(responses, r => Assert.StartsWith($"https://kvitas.vmi.lt?NR={r.FiscalisationDocumentNumber}&SM={registration.SecurityModuleRegistrationNo}&RS=", r.QrCode));
        // cash paid in and out: signed by the stick as non-fiscal documents
        responses.Add(await Stored(CashMovement(clientId, DocumentType.PayIn, BusinessTransactionType.PayIn, 50m)));
        responses.Add(await Stored(CashMovement(clientId, DocumentType.PayOut, BusinessTransactionType.PayOut, -20m)));

        // sent and answered: i.EKA checked the stick's signatures and receipt codes; its answers read through the routes
        await Upload(clientId);
        Assert.Equal(responses.Select(r => r.AdditionalFields["DocumentHash"].ToString()), new[] { 2, 3, 4, 5 }.Select(n => Convert.ToBase64String(registration.IekaDocuments[n].Hash)));
        var route = $"management/lithuania/{clientId}/";
        Assert.Equal("ok", (string)(await _service.Get<JObject>(HttpMethod.Get, route + $"check-document-status-by-document-number/{receipts[0].DocumentGuid}"))["documentState"]);
        Assert.Equal("ok", (string)(await _service.Get<JObject>(HttpMethod.Get, route + "check-document-status-by-ieka-document-number/3"))["documentState"]);
        var request = _service.Cloud.State.IekaRequests.Single(r => r.Value.CashRegisterRegistrationNo == registration.CashRegisterRegistrationNo && r.Value.Documents.Any(d => d.DocumentNumber == 2));
        var state = await _service.Get<JObject>(HttpMethod.Get, route + $"check-ieka-state-by-ieka-request-Nr/{request.Key}");
        Assert.Equal("accepted", (string)state["state"]);
        Assert.Equal(new[] { 2, 3, 4, 5 }, state["documentsStatuses"]!.Select(d => (int)d["documentNumber"]!));
    }

    [Fact]
    public void A_card_receipt_whose_total_has_no_rounding_is_not_refused_for_rounding()
    {
        var receipt = Receipt(Guid.NewGuid(), 3.50m);
        receipt.Payments[0].PaymentType = PaymentType.CreditCard;
        receipt.Positions.Add(new DocumentPositionTotal { PositionNumber = 1, Value = 3.50m, BaseValue = 3.50m });
        var errors = LithuaniaValidation.ValidateDocument(receipt, new LithuaniaFiscalProperties(), null, 0m, "Returns");
        Assert.DoesNotContain(errors, e => e.ErrorText.Contains("rounding"));
    }

    [Fact]
    public async Task Closing_signs_the_Z_report_that_the_fiscal_reports_read()
    {
        var (clientId, registration, _) = await CreateClient();
        var route = $"management/lithuania/{clientId}/";
        await Stored(Receipt(clientId, 12.10m));
        await Stored(Receipt(clientId, -3.50m));
        // a non-fiscal document: cash paid out for a purchase
        var purchase = CashMovement(clientId, DocumentType.Purchase, BusinessTransactionType.CashWithdrawal, -20m);
        Assert.Equal("1", (await Stored(purchase)).AdditionalFields["DayNonFiscalDocNr"].ToString());
        // certificates change only right after a Z report
        Assert.Contains("create report (Z) first", await (await _service.Send(HttpMethod.Post, route + "certificate-update")).Content.ReadAsStringAsync());

        var endOfDay = await _service.Get<Document>(HttpMethod.Get, $"closing/{clientId}/endofdayDocument");
        (endOfDay.ApplicationVersion, endOfDay.User) = ("1.0", new User("1", "Cashier"));
        var closing = await _service.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);
        Assert.Equal("2", closing.AdditionalFields["ClosingReportNumber"].ToString());
        Assert.Equal("12.1", closing.AdditionalFields["DayTotalSalesAmount"].ToString());

        var summary = await _service.Get<LithuaniaFiscalReportSummary>(HttpMethod.Get, route + "fiscal-report-summary/1/2");
        Assert.Equal(2, summary.AmountOfZReports);
        // the Z reports' day counters: the two receipts and the closing Z report itself; the purchase
        Assert.Equal((3L, 1L), (summary.NumberOfFiscalDocuments, summary.NumberOfNonFiscalDocuments));
        Assert.Equal(12.10m, summary.VatDetails.Single(v => decimal.Parse(v.VatRate, System.Globalization.CultureInfo.InvariantCulture) == 21m).AmountOfSales);
        var today = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, Vilnius).Date;
        var detail = await _service.Get<LithuaniaFiscalReportDetailed>(HttpMethod.Get, route + $"fiscal-report-date-detail?fromDate={today.AddDays(-1):yyyy-MM-dd}&tillDate={today.AddDays(1):yyyy-MM-dd}");
        Assert.Equal(new[] { 2, 1 }, detail.ZReportDetails.Select(z => z.FiscalDayDocument.documentHeader.specificDocumentTypeNumber.fiscalDayNumber));

        // after the Z report the certificates may change: they are valid, so nothing new is registered with i.EKA
        Assert.Equal(HttpStatusCode.OK, (await _service.Send(HttpMethod.Post, route + "certificate-update")).StatusCode);
        Assert.Single(registration.IekaCertificates);
        // without the CloudArchive licence no journal is written
        Assert.Equal(HttpStatusCode.NotFound, (await _service.Send(HttpMethod.Get, route + "ecj-zip")).StatusCode);
    }

    [Fact]
    public async Task The_Z_report_states_the_day_sales_without_their_surcharges()
    {
        var (clientId, _, _) = await CreateClient();
        // 10.00 sold: 9.00 and a surcharge of 1.00 (a negative discount)
        var receipt = Receipt(clientId, 10m);
        var item = (DocumentPositionItem)receipt.Positions[0];
        (item.BaseGrossValue, item.BaseNetValue) = (9m, 7.44m);
        item.Discounts = new List<Discount> { new Discount { DiscountValue = -1m, TypeValue = -1m, Type = DiscountType.Allowance, Caption = "Surcharge" } };
        await Stored(receipt);
        var endOfDay = await _service.Get<Document>(HttpMethod.Get, $"closing/{clientId}/endofdayDocument");
        (endOfDay.ApplicationVersion, endOfDay.User) = ("1.0", new User("1", "Cashier"));
        await _service.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", endOfDay);

        var detail = await _service.Get<LithuaniaFiscalReportDetailed>(HttpMethod.Get, $"management/lithuania/{clientId}/fiscal-report-detail/2/2");
        var amounts = detail.ZReportDetails.Single().FiscalDayDocument.fiscalDay.documentFiscalAmounts;
        Assert.Equal((10m, 9m), (amounts.salesOperationData.totalSalesAmount, amounts.discountsAdditions.totalSalesAmountWithoutDiscountAddition));
    }

    [Fact]
    public async Task Stick_parameters_and_the_stick_and_registration_resets()
    {
        var (clientId, registration, _) = await CreateClient();
        var route = $"management/lithuania/{clientId}/";
        var stick = await _service.Get<JObject>(HttpMethod.Get, route + "param-stick");
        Assert.Equal(registration.CashRegisterRegistrationNo, (string)stick["CashRegistrationNr"]);
        // the security module number i.EKA registered (SM-<number>) is set on the stick, which signs it into every block
        Assert.Equal(registration.SecurityModuleRegistrationNo, $"SM-{(uint)stick["SmRegistrationNr"]}");
        Assert.Equal(1, (int)stick["CurrentZDocDocNr"]);

        Assert.Equal(HttpStatusCode.OK, (await _service.Send(HttpMethod.Delete, route + "reset-stick")).StatusCode);
        Assert.Contains("System must be initialized first.", await (await _service.Send(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={clientId}&documentType=Receipt")).Content.ReadAsStringAsync());

        Assert.Equal(HttpStatusCode.OK, (await _service.Send(HttpMethod.Delete, route + "reset-lt-db")).StatusCode);
        Assert.Null(_service.Cloud.State.Terminals[clientId].Lithuania);
    }

    [Fact]
    public async Task While_iEKA_is_unreachable_receipts_are_signed_offline_until_the_stick_refuses_and_are_accepted_later()
    {
        var (clientId, registration, _) = await CreateClient();
        // i.EKA lets the module sign two receipts without reaching it; its next answer carries that setting
        registration.OfflineFiscalMaxQuantity = 2;
        await Stored(Receipt(clientId, 1m));
        await Upload(clientId);

        _service.IekaRelay.Stop();
        try
        {
            await Stored(Receipt(clientId, 2m));
            // the module, built again, tries to send, finds i.EKA unreachable and notes it beside the queued receipt
            _service.Restart();
            await Connect(clientId);
            await Until(() => Files(clientId, "queue", "*.jour") > 0);
            var offline = await Stored(Receipt(clientId, 3m));
            Assert.Equal("Nėra ryšio su i.EKA sistema. Duomenys apdorojami neprisijungus.", offline.PrintingFields["Np_OfflineFromAuthorities"]);
            var refused = await Store(Receipt(clientId, 4m));
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("OfflineDocLimit", await refused.Content.ReadAsStringAsync());
        }
        finally
        {
            _service.IekaRelay.Start();
        }

        await Upload(clientId);
        Assert.True(registration.IekaDocuments.ContainsKey(4));
        var online = await Stored(Receipt(clientId, 5m));
        Assert.Equal(5, online.FiscalisationDocumentNumber);
        Assert.False(online.PrintingFields.ContainsKey("Np_OfflineFromAuthorities"));
    }
}
