/*
 * Calls the Bulgarian, Hungarian and Italian management routes of the shared ServiceHost, using
 * clients configured against the two printer fixtures. The fixtures' ports are read once in the
 * constructor and written into each client's configuration. StoreReceipt is the common step: it
 * reshapes the first position and payment of ServiceHost.NewReceipt to one gross amount and VAT
 * rate, opens the document with createDocument, then stores it. Each test then compares the
 * country routes' answers with the stored receipt's numbers, or with a counter read before and
 * after a closing.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Hungary;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The country management routes of the service (management/bulgaria = the Flink family, management/hungary,
/// management/italy) from a client created through the service, against the printer stand-ins of this class.
/// </summary>
[Collection("service")]
public class CountryServiceTestsB : IClassFixture<FlinkPrinterStandIn>, IClassFixture<FiscalPrintersStandIn>
{
    private readonly ServiceHost _host;
    /// <summary>
    /// Port of the Flink fixture, written into the Bulgarian client's FlinkHttpInterfaceUrl.
    /// </summary>
    private readonly int _flinkPort;
    /// <summary>
    /// A single port serves both the Hungarian AdeleService URL and the Italian printer's ip
    /// address.
    /// </summary>
    private readonly int _printersPort;

    public CountryServiceTestsB(ServiceHost host, FlinkPrinterStandIn flink, FiscalPrintersStandIn printers)
    {
        _host = host;
        _flinkPort = flink.Port;
        _printersPort = printers.Port;
    }

    private async Task<FiscalResponse> StoreReceipt(Guid clientId, decimal gross, int vatId, decimal vatPercent, string currency)
    {
        var receipt = ServiceHost.NewReceipt(clientId);
        // Net is derived from gross and the VAT percent, then rounded to cents. For example, 12 at
        // 20 gives 12 / 1.2 = 10.00 and tax 2.00; 1270 at 27 gives 1000.00 and 270.00.
        var net = Math.Round(gross / (1 + vatPercent / 100), 2);
        var item = (DocumentPositionItem)receipt.Positions[0];
        (item.VatIdentification, item.VatPercent, item.GrossValue, item.BaseGrossValue, item.NetValue, item.BaseNetValue, item.TaxValue) = (vatId, vatPercent, gross, gross, net, net, gross - net);
        (receipt.Payments[0].Amount, receipt.Payments[0].CurrencyIsoCode) = (gross, currency);
        // createDocument must come first: its FiscalDocumentStartTime is copied into the receipt
        // before storeDocument.
        receipt.FiscalDocumentStartTime = (await _host.Get<FiscalResponse>(HttpMethod.Put, $"transactions/createDocument?uniqueClientId={clientId}&documentType=Receipt")).FiscalDocumentStartTime;
        return await _host.Get<FiscalResponse>(HttpMethod.Post, "transactions/storeDocument", receipt);
    }

    [Fact]
    public async Task Bulgaria_closing_and_reports_come_from_the_printer()
    {
        var clientId = await _host.CreateClient(TestClients.Client(FiscalCountry.Bulgaria, new ClientConfigurationBulgaria { FlinkHttpInterfaceUrl = $"http://127.0.0.1:{_flinkPort}/" }, "BGN", "123456789", "BG123456789"));
        var receipt = await StoreReceipt(clientId, 12m, 1, 20, "BGN");
        var route = $"management/bulgaria/{clientId}";

        Assert.Contains(";DateTime;", await _host.Get<string>(HttpMethod.Post, $"{route}/commands/synchronizeTime"));
        var closing = await _host.Get<string>(HttpMethod.Post, $"{route}/commands/closing");
        // The Z report number is the third ';'-separated field of the first closing line
        // containing ";ZReport;"; for example, "x;ZReport;7;…" gives 7. The later checks use this
        // number.
        var zNumber = int.Parse(closing.Split('\n').First(l => l.Contains(";ZReport;")).Split(';')[2]);
        // The stored receipt is the only one of the day, so the closing must list its number as
        // both the first and the last receipt of that Z report.
        Assert.Contains($";ZReceipts;{zNumber};{receipt.FiscalDocumentNumber};{receipt.FiscalDocumentNumber}", closing);

        Assert.Contains($";ZReport;{zNumber};", await _host.Get<string>(HttpMethod.Get, $"{route}/reports/zreport?detailed=true&fromDate={DateTime.Today:yyyy-MM-dd}&tillDate={DateTime.Today:yyyy-MM-dd}"));
        // The block report limited to that single Z report must show 12.00 under group B.
        Assert.Contains($";ZTaxGroup;{zNumber};B;12.00", await _host.Get<string>(HttpMethod.Get, $"{route}/reports/block?fromBlock={zNumber}&toBlock={zNumber}"));
        // The receipt number is padded to six digits, so 42 is looked for as "000042".
        Assert.Contains($"FISCAL RECEIPT No {int.Parse(receipt.FiscalDocumentNumber):000000}", await _host.Get<string>(HttpMethod.Get, $"{route}/reports/klen?zReportNumberFrom={zNumber}&zReportNumberTo={zNumber}"));
        // A block range whose start lies after its end is answered 422.
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await _host.Send(HttpMethod.Get, $"{route}/reports/block?fromBlock=2&toBlock=1")).StatusCode);
        var memory = await _host.Get<MemoryStatus>(HttpMethod.Get, $"{route}/printer/memoryStatus");
        Assert.Equal(1825, memory.MemorySize);
        // Memory left must equal 1825 minus the Z report number just closed.
        Assert.Equal(1825 - zNumber, memory.MemoryLeft);
    }

    [Fact]
    public async Task Hungary_commands_are_answered_by_the_box()
    {
        var client = TestClients.Client(FiscalCountry.Hungary, new ClientConfigurationHungary { WebServiceUrl = $"http://127.0.0.1:{_printersPort}/AdeleService" }, "HUF", "12345678-2-42", "HU12345678");
        var clientId = await _host.CreateClient(client);
        await StoreReceipt(clientId, 1270m, 1, 27, "HUF");
        var route = $"management/hungary/{clientId}";

        await _host.Get<string>(HttpMethod.Post, $"{route}/commands/ping");
        Assert.False(string.IsNullOrEmpty((string?)(await _host.Get<JObject>(HttpMethod.Post, $"{route}/commands/getLedState"))["ledState"]));
        await _host.Get<string>(HttpMethod.Post, $"{route}/commands/enableUsb");
        await _host.Get<string>(HttpMethod.Post, $"{route}/commands/disableUsb");
        // disableUsb has already succeeded once, so a second call must be refused with 400 and the
        // text errEkasaDUSBFailed.
        var second = await _host.Send(HttpMethod.Post, $"{route}/commands/disableUsb");
        Assert.Equal(HttpStatusCode.BadRequest, second.StatusCode);
        Assert.Contains("errEkasaDUSBFailed", await second.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, (await _host.Send(HttpMethod.Post, $"{route}/commands/printDocumentList/9999")).StatusCode);

        // The closing counter must rise by exactly one across a cashpointClose posted with an
        // empty payment list.
        var before = await _host.Get<int>(HttpMethod.Get, $"{route}/lastClosingNumber");
        await _host.Get<FiscalResponse>(HttpMethod.Post, $"closing/{clientId}/cashpointClose?userId=1&userCaption=Cashier", new List<Payment>());
        Assert.Equal(before + 1, await _host.Get<int>(HttpMethod.Get, $"{route}/lastClosingNumber"));
    }

    [Fact]
    public async Task Italy_lottery_status_comes_from_the_printer()
    {
        var client = TestClients.Client(FiscalCountry.Italy, new ClientConfigurationItaly { FiscalisationTypeItaly = FiscalisationTypeItaly.Printer,
            PrinterConfiguration = new PrinterConfiguration { PrinterModel = PrinterModel.Epson_FP81II_FP90III } }, "EUR", "01234567890", "IT01234567890");
        // The printer address goes in as the terminal parameter "ipaddress", in host:port form.
        client.TerminalParameter.Add(new ConfigurationParameter("ipaddress", $"127.0.0.1:{_printersPort}", false));
        var clientId = await _host.CreateClient(client);

        var status = await _host.Get<JObject>(HttpMethod.Get, $"management/italy/{clientId}/lotteryStatus");

        Assert.True((bool)status["activated"]!);
        Assert.Equal("00", (string?)status["status"]);
        // A client id the host does not know is answered 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _host.Send(HttpMethod.Get, $"management/italy/{Guid.NewGuid()}/lotteryStatus")).StatusCode);
    }
}
