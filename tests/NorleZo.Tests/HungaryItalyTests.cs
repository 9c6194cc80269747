/*
 * Builds Hungarian and Italian fiscal modules directly with TestClients.Build, without going
 * through the HTTP service, and stores documents into them with TestClients.Store. The modules
 * work against the port of FiscalPrintersStandIn. NewModule gives every test a fresh client with
 * new ids and initializes it with its own start document before anything is stored. Receipt builds
 * a one-item cash document from the amounts the caller gives, and the tests reshape it into
 * pay-outs or cancellations. The assertions read the numbers that the box or the printer returns
 * in the response.
 */
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Hungary;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// Starts the fiscal printer stand-in (stubs/FiscalPrinters: the Adele box and the Epson printer) once, in this process,
/// on a free 127.0.0.1 port, through its own entry point.
/// </summary>
public class FiscalPrintersStandIn
{
    /// <summary>
    /// The Port initializer runs before this constructor body, so the port is already chosen when
    /// the server in FiscalPrinters.AdeleBox's assembly is started. It is passed once as an int and
    /// once as a string.
    /// </summary>
    public FiscalPrintersStandIn() => TestClients.StartInProcess(typeof(FiscalPrinters.AdeleBox).Assembly, Port, Port.ToString());

    public int Port { get; } = TestClients.FreePort();
}

/// <summary>
/// The Hungarian (Adele box) and Italian (Epson fiscal printer) modules built by FiscalModulCreator, against the stand-in.
/// </summary>
public class HungaryItalyTests : IClassFixture<FiscalPrintersStandIn>, IDisposable
{
    /// <summary>
    /// Owns the modules built in one test. xUnit creates a new instance of this class for each
    /// test, so Dispose releases them after every test.
    /// </summary>
    private readonly TestClients _clients = new();
    private readonly User _user = new User("1", "Cashier", null, null, null);
    private readonly int _port;

    public HungaryItalyTests(FiscalPrintersStandIn standIn) => _port = standIn.Port;

    public void Dispose() => _clients.Dispose();

    /// <summary>
    /// Each call uses new client and licence ids, so no two modules share state; missing terminal
    /// parameters become an empty list.
    /// </summary>
    private TrustedFiscalModule NewModule(FiscalCountry country, IFiscalImplementationConfiguration configuration, string currency, List<ConfigurationParameter> terminalParameter = null)
    {
        var module = _clients.Build(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = country, CompanyName = "Test company",
            StoreNumber = "1", TerminalNumber = "1", CashRegister = new CashRegister { CurrencyIsoCode = currency },
            FiscalModulImplementationConfiguration = configuration, TerminalParameter = terminalParameter ?? new List<ConfigurationParameter>()
        });
        // InitializeClient is called with the module's own start document before any store, and
        // every store below relies on an initialized client.
        module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, _user));
        return module;
    }

    private TrustedFiscalModule NewHungary() =>
        NewModule(FiscalCountry.Hungary, new ClientConfigurationHungary { WebServiceUrl = $"http://127.0.0.1:{_port}/AdeleService" }, "HUF");

    private TrustedFiscalModule NewItaly() =>
        NewModule(FiscalCountry.Italy, new ClientConfigurationItaly { FiscalisationTypeItaly = FiscalisationTypeItaly.Printer, PrinterConfiguration = new PrinterConfiguration { PrinterModel = PrinterModel.Epson_FP81II_FP90III } },
            "EUR", new List<ConfigurationParameter> { new ConfigurationParameter("ipaddress", $"127.0.0.1:{_port}", false) });

    /// <summary>
    /// DocumentNumber is always "1" while DocumentId is random. Tax is gross minus net, so 1270 and
    /// 1000 give 270, and a negative gross gives a negative cash payment of the same amount.
    /// </summary>
    private Document Receipt(TrustedFiscalModule module, decimal gross, decimal net, int vatId, decimal vatPercent, string currency) => new Document
    {
        UniqueClientId = module.FiscalClient.UniqueClientId, DocumentGuid = Guid.NewGuid(), DocumentType = DocumentType.Receipt,
        DocumentId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 8), DocumentNumber = "1", BookDate = DateTimeOffset.Now, CreateDate = DateTimeOffset.Now, User = _user,
        Positions = new List<DocumentPositionBase>
        {
            new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Coffee", Quantity = 2, QuantityUnit = new QuantityUnit("PC"),
                VatIdentification = vatId, VatPercent = vatPercent, NetValue = net, GrossValue = gross, TaxValue = gross - net, BaseNetValue = net, BaseGrossValue = gross,
                BusinessTransactionType = BusinessTransactionType.Revenue }
        },
        Payments = new List<DocumentPayment> { new DocumentPayment { Amount = gross, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = currency, UniqueReadablePaymentIdentifier = "P1" } }
    };

    [Fact]
    public void Hungary_receipt_gets_the_box_document_number()
    {
        var module = NewHungary();
        Assert.IsType<TrustedFiscalModuleHungary>(module.ModulImplementation);

        var first = TestClients.Store(module, Receipt(module, 1270, 1000, 1, 27, "HUF"));
        var second = TestClients.Store(module, Receipt(module, 508, 400, 1, 27, "HUF"));

        // Each box number must match this pattern, and the two receipts must get different
        // numbers.
        Assert.Matches(@"^A29000001/\d{4}/\d{5}$", first.FiscalDocumentNumber);
        Assert.Matches(@"^A29000001/\d{4}/\d{5}$", second.FiscalDocumentNumber);
        Assert.NotEqual(first.FiscalDocumentNumber, second.FiscalDocumentNumber);
    }

    [Fact]
    public void Hungary_pay_out_reaches_the_box_with_its_reason_code()
    {
        var module = NewHungary();
        TestClients.Store(module, Receipt(module, 1270, 1000, 1, 27, "HUF"));
        // Reuses Receipt for the header and the negative cash payment, then swaps in a single
        // PayOut booking position with VAT id 5. The amount is passed positive and negated here.
        Document PayOut(decimal amount)
        {
            var payOut = Receipt(module, -amount, -amount, 5, 0, "HUF");
            payOut.DocumentType = DocumentType.PayOut;
            payOut.Positions = new List<DocumentPositionBase> { new DocumentPositionBooking { PositionNumber = 0, Caption = "Pay-out", BusinessTransactionType = BusinessTransactionType.PayOut,
                PayOutType = PayOutType.PayOut, VatIdentification = 5, NetValue = -amount, GrossValue = -amount } };
            return payOut;
        }

        var paidOut = TestClients.Store(module, PayOut(1000));
        // After only the 1270 receipt, a pay-out of 1,000,000,000 leaves the drawer negative. The
        // box's error reaches the test as an InvalidOperationException whose message names it.
        var tooMuch = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, PayOut(1_000_000_000)));

        Assert.Matches(@"^A29000001/\d{4}/\d{5}$", paidOut.FiscalDocumentNumber);
        Assert.Contains("errEkasaCashdrawerContentCannotBeNegative", tooMuch.Message);
    }

    [Fact]
    public void Italy_receipt_is_printed_and_numbered_by_the_printer()
    {
        var module = NewItaly();
        Assert.IsType<TrustedFiscalModuleItaly>(module.ModulImplementation);

        var first = TestClients.Store(module, Receipt(module, 2.44m, 2m, 1, 22, "EUR"));
        var second = TestClients.Store(module, Receipt(module, 11m, 10m, 2, 10, "EUR"));

        // The serial and the Z report number come from the printer's answer, not from the client
        // configuration.
        Assert.Equal("99MEX000001", first.PrinterSerial());
        Assert.NotNull(first.ZReportNumber());
        Assert.True(first.FiscalisationDocumentNumber > 0);
        // The printer numbers documents consecutively, so the second receipt's number is the
        // first's plus one.
        Assert.Equal(first.FiscalisationDocumentNumber + 1, second.FiscalisationDocumentNumber);
    }

    [Fact]
    public void Italy_printer_refuses_a_second_void_of_the_same_receipt()
    {
        var module = NewItaly();
        var receipt = Receipt(module, 2.44m, 2m, 1, 22, "EUR");
        TestClients.Store(module, receipt);

        // Each call builds a new document that negates the amounts and the quantity, marks itself
        // as a cancellation, and references the original receipt by guid, number and book date.
        Document Cancellation()
        {
            var cancel = Receipt(module, -2.44m, -2m, 1, 22, "EUR");
            ((DocumentPositionItem)cancel.Positions[0]).Quantity = -2;
            cancel.CancellationDocument = true;
            cancel.DocumentReference = new DocumentReference { DocumentGuid = receipt.DocumentGuid, DocumentNumber = receipt.DocumentNumber, DocumentBookDate = receipt.BookDate, DocumentType = DocumentType.Receipt, ReferenceType = ReferenceType.Cancellation };
            return cancel;
        }

        var voided = TestClients.Store(module, Cancellation());
        // The second void of the same receipt does not throw: the printer's refusal comes back in
        // ErrorDescription as FP_INVALID_REFERENCE, while the first void's ErrorDescription is
        // empty.
        var again = TestClients.Store(module, Cancellation());

        Assert.True(string.IsNullOrEmpty(voided.ErrorDescription), voided.ErrorDescription);
        Assert.Contains("FP_INVALID_REFERENCE", again.ErrorDescription);
    }
}
