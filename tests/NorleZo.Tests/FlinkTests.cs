/*
 * Runs the Bulgarian, Romanian and Polish modules against the FlinkPrinter stub, which is loaded
 * into the test process. TestClients builds each module with a configuration that points at the
 * stub's HTTP port. FlinkPrinterStandIn starts a stub on a free loopback port. The class fixture
 * shares one Bulgarian-model stub with 100000 paper lines, while tests that need a Romanian model,
 * a one-line roll or no printer use their own port. QueuedCommands implements IFlinkInterface by
 * recording the commands called on it, so the printer adapter can be tested with no printer.
 */
using System.Reflection;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The Flink fiscal printer stand-in (stubs/FlinkPrinter) in the test process on a free 127.0.0.1 port.
/// </summary>
public sealed class FlinkPrinterStandIn
{
    /// <summary>
    /// Passed to the stub at start. The Bulgarian test reads it back as the printer serial.
    /// </summary>
    public const string FiscalMemoryNumber = "FM00000042";

    public FlinkPrinterStandIn() : this(false)
    {
    }

    /// <summary>
    /// Port is set by its initializer before this body runs, so the stub and the URL built later
    /// use the same port. The country model code and the paper line count go to the stub as
    /// arguments.
    /// </summary>
    internal FlinkPrinterStandIn(bool romanianModel, int paperLines = 100000) =>
        TestClients.StartInProcess(Assembly.Load("FlinkPrinter"), Port, Port.ToString(), FiscalMemoryNumber, romanianModel ? "RO" : "BG", paperLines.ToString());

    /// <summary>
    /// Picked once per instance, and every new instance starts another stub.
    /// </summary>
    public int Port { get; } = TestClients.FreePort();
}

/// <summary>
/// The Bulgarian, Romanian and Polish modules (Flink fiscal printer) built by FiscalModulCreator, against the stand-in.
/// </summary>
public class FlinkTests : IClassFixture<FlinkPrinterStandIn>, IDisposable
{
    private readonly TestClients _clients = new();
    private readonly int _port;

    /// <summary>
    /// Only the port is kept. Tests that need a different printer pass their own port to NewModule.
    /// </summary>
    public FlinkTests(FlinkPrinterStandIn standIn) => _port = standIn.Port;

    public void Dispose() => _clients.Dispose();

    private TrustedFiscalModule NewModule(FiscalCountry country, int port)
    {
        var url = $"http://127.0.0.1:{port}/";
        // Any country other than Bulgaria and Romania gets the Polish configuration, and Currency
        // maps countries the same way.
        IFiscalImplementationConfiguration configuration = country switch
        {
            FiscalCountry.Bulgaria => new ClientConfigurationBulgaria { FlinkHttpInterfaceUrl = url },
            FiscalCountry.Romania => new ClientConfigurationRomania { FlinkHttpInterfaceUrl = url },
            _ => new ClientConfigurationPoland { FlinkHttpInterfaceUrl = url }
        };
        return _clients.Create(TestClients.Client(country, configuration, Currency(country)));
    }

    private static string Currency(FiscalCountry country) => country switch { FiscalCountry.Bulgaria => "BGN", FiscalCountry.Romania => "RON", _ => "PLN" };

    [Theory]
    [InlineData(FiscalCountry.Bulgaria, 20, typeof(TrustedFiscalModuleBulgaria))]
    [InlineData(FiscalCountry.Romania, 21, typeof(TrustedFiscalModuleRomania))]
    [InlineData(FiscalCountry.Poland, 23, typeof(TrustedFiscalModulePoland))]
    public void Receipt_is_printed_and_numbered_by_the_printer(FiscalCountry country, int vatPercent, Type moduleType)
    {
        var module = NewModule(country, _port);
        // FiscalModulCreator must pick the country's implementation class.
        Assert.IsType(moduleType, module.ModulImplementation);

        var first = TestClients.Store(module, _clients.Receipt(module, 12m, 1, vatPercent));
        var second = TestClients.Store(module, _clients.Receipt(module, 24m, 1, vatPercent));

        // The numbers come from the printer: the first is positive and the second follows it by
        // one.
        Assert.True(int.Parse(first.FiscalDocumentNumber) > 0, first.FiscalDocumentNumber);
        Assert.Equal(int.Parse(first.FiscalDocumentNumber) + 1, int.Parse(second.FiscalDocumentNumber));
        // Only the Bulgarian case compares the printer serial.
        if (country == FiscalCountry.Bulgaria)
        {
            Assert.Equal(FlinkPrinterStandIn.FiscalMemoryNumber, first.PrinterSerial());
        }
    }

    [Fact]
    public void Printer_refusing_a_second_duplicate_of_a_receipt_fails_the_reprint()
    {
        var module = NewModule(FiscalCountry.Bulgaria, _port);
        var receipt = _clients.Receipt(module, 12m, 1, 20);
        TestClients.Store(module, receipt);
        // The first duplicate is accepted. The printer refuses the second, and its error code must
        // appear in the exception message.
        module.ReprintDocument(receipt.DocumentGuid, _clients.User, "copy");

        var e = Assert.Throws<InvalidOperationException>(() => module.ReprintDocument(receipt.DocumentGuid, _clients.User, "copy"));
        Assert.Contains("-113002", e.Message);
    }

    [Fact]
    public void Memory_status_is_read_in_the_format_of_the_country_model()
    {
        // A separate Romanian-model stub on its own port reports memory in that model's format: a
        // remaining count and no size.
        var romania = (TrustedFiscalModuleRomania)NewModule(FiscalCountry.Romania, new FlinkPrinterStandIn(romanianModel: true).Port).ModulImplementation;
        var romaniaStatus = romania.GetMemoryStatus();
        Assert.Equal(1825, romaniaStatus.MemoryLeft);
        Assert.Null(romaniaStatus.MemorySize);

        // One closing uses one entry, taking 1825 to 1824.
        romania.SendClosing();
        Assert.Equal(1824, romania.GetMemoryStatus().MemoryLeft);

        var poland = (TrustedFiscalModulePoland)NewModule(FiscalCountry.Poland, _port).ModulImplementation;
        // The Polish module throws rather than reading a memory status.
        Assert.Throws<NotImplementedException>(() => poland.GetMemoryStatus());
    }

    [Fact]
    public void Printer_out_of_paper_reports_it_and_refuses_the_next_receipt()
    {
        // A one-line paper roll runs out on the first receipt.
        var module = NewModule(FiscalCountry.Bulgaria, new FlinkPrinterStandIn(romanianModel: false, paperLines: 1).Port);
        Assert.Equal(PaperState.Ok, module.ModulImplementation.PrinterPaperState());
        TestClients.Store(module, _clients.Receipt(module, 12m, 1, 20));

        // After that receipt the state is PaperOut, and the next store fails with the printer's
        // error code in the message.
        Assert.Equal(PaperState.PaperOut, module.ModulImplementation.PrinterPaperState());
        var e = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, _clients.Receipt(module, 12m, 1, 20)));
        Assert.Contains("-100010", e.Message);
    }

    [Fact]
    public void Printer_unreachable_fails_the_store()
    {
        // A fresh free port has no stub listening, so the HTTP call fails on connect.
        var module = NewModule(FiscalCountry.Romania, TestClients.FreePort());

        var e = Assert.Throws<System.Net.WebException>(() => TestClients.Store(module, _clients.Receipt(module, 12m, 1, 21)));
        Assert.Contains("Connection refused", e.Message);
    }

    [Fact]
    public void Failed_non_fiscal_print_leaves_no_commands_for_the_next_receipt()
    {
        // DispatchProxy.Create returns a QueuedCommands subclass that implements IFlinkInterface,
        // which is why the double cast below succeeds.
        var flink = DispatchProxy.Create<IFlinkInterface, QueuedCommands>();
        var adapter = new FlinkPrinterAdapter(flink, new FlinkPrinterAdapterConfiguration());
        // A quantity of zero with a gross of 12 makes the adapter divide by zero while building
        // the print.
        var document = new Document { Positions = new List<DocumentPositionBase> { new DocumentPositionItem { ItemCaption = "Coffee", Quantity = 0, GrossValue = 12m } } };

        Assert.Throws<DivideByZeroException>(() => adapter.PrintNonFiscal(document));
        // An empty queue means the adapter cleared the commands it had queued on the failure, or
        // queued none, so nothing carries over to the next receipt.
        Assert.Empty(((QueuedCommands)(object)flink).Queue);
    }

    [Theory]
    [InlineData(FiscalCountry.Bulgaria, 20)]
    [InlineData(FiscalCountry.Romania, 21)]
    [InlineData(FiscalCountry.Poland, 23)]
    public void Item_without_quantity_unit_is_refused(FiscalCountry country, int vatPercent)
    {
        var module = NewModule(country, _port);
        // The valid receipt then gets a quantity unit of "-", which every country's validation
        // must name in its errors.
        var receipt = _clients.Receipt(module, 12m, 1, vatPercent);
        ((DocumentPositionItem)receipt.Positions[0]).QuantityUnit = new QuantityUnit("-");

        Assert.Contains(module.ValidateDocument(receipt), e => e.ToString().Contains("QuantityUnit '-' is not allowed."));
    }
}

/// <summary>The Flink commands queued until sent or cleared.</summary>
public class QueuedCommands : DispatchProxy
{
    /// <summary>
    /// Names of the commands called since the last ClearCommands, in call order.
    /// </summary>
    public List<string> Queue { get; } = new();

    /// <summary>
    /// Every IFlinkInterface call lands here. ClearCommands empties the queue, and any other call
    /// appends its name.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (method.Name == nameof(IFlinkInterface.ClearCommands))
        {
            Queue.Clear();
            return null;
        }

        Queue.Add(method.Name);
        // Methods returning string get an empty string rather than null; every other method gets
        // null.
        return method.ReturnType == typeof(string) ? string.Empty : null;
    }
}
