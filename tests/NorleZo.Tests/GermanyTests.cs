/*
 * Tests the German fiscal module by building test clients through TestClients, initializing each
 * with its start document, then creating and storing receipts. Most tests use the built-in test
 * TSE. Two tests run the stubs/TseClouds project with dotnet run, wait for its connector port, and
 * kill the whole process tree in finally. Relay sits between a module and that connector so one
 * test can cut the connection and restore it on the same port, checking that a receipt stored
 * offline is queued and signed later. Relay and WaitForPort are internal because the Lithuania
 * tests reuse them.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;
using Tx = NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

namespace NorleZo.Tests;

/// <summary>
/// The German module as FiscalModulCreator builds it: a test client with the program's own software TSE (TestTse),
/// and a client on the Swissbit Cloud connector of the stand-in stubs/TseClouds.
/// </summary>
public class GermanyTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so this is disposed in Dispose after
    /// every test.
    /// </summary>
    private readonly TestClients _clients = new();
    private readonly User _user = new User("1", "Cashier", null, null, null);
    /// <summary>
    /// This is post-incremented on each CreateModule call, so modules built in one test get
    /// distinct terminal numbers 0, 1 and so on; the offline test builds two modules against the
    /// same ERS code.
    /// </summary>
    private int _tills;

    public void Dispose() => _clients.Dispose();

    /// <summary>
    /// Company and store share one Berlin address, and the configuration carries only the primary
    /// TSE passed in.
    /// </summary>
    private TrustedFiscalModule CreateModule(TseConfiguration tse)
    {
        var address = new Address { Street = "Hauptstraße", StreetNumber = "1", PostalCode = "10115", City = "Berlin", CountryCode = "DEU" };
        var module = _clients.Build(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(),
            LicenseConsumerId = Guid.NewGuid(),
            FiscalCountry = FiscalCountry.Germany,
            TestClient = true,
            CompanyName = "Testfirma GmbH",
            CompanyAddress = address,
            CompanyIdentification = new[]
            {
                new CompanyIdentification { Type = CompanyIdentification.IdentificationType.VatNumber, Identification = "DE123456789" },
                new CompanyIdentification { Type = CompanyIdentification.IdentificationType.TaxNumber, Identification = "1123456789" }
            },
            StoreName = "Filiale Mitte",
            StoreAddress = address,
            StoreNumber = "1",
            TerminalNumber = _tills++.ToString(),
            CashRegister = new CashRegister { CurrencyIsoCode = "EUR", Brand = "NorleZo", Modelname = "Kasse 1" },
            FiscalModulImplementationConfiguration = new ClientConfigurationGermany { PrimaryTse = tse }
        });
        // Initialization stores the module's own start document first, so the TSE is set up before
        // any receipt in a test.
        module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, _user));
        return module;
    }

    /// <summary>
    /// Amounts are fixed: 2.94 net plus 0.56 VAT gives 3.50 gross, which is 19% of 2.94 rounded to
    /// 0.56. Passing another vatPercent changes only the rate, which the refusal test relies on.
    /// </summary>
    private Document NewReceipt(TrustedFiscalModule module, decimal vatPercent = 19)
    {
        // The same guid is passed to CreateDocument below, tying the started TSE transaction to
        // this document; DocumentId is "R-" plus the guid's first eight hex digits.
        var guid = Guid.NewGuid();
        var receipt = new Document
        {
            UniqueClientId = module.UniqueClientId,
            DocumentGuid = guid,
            DocumentType = DocumentType.Receipt,
            DocumentId = "R-" + guid.ToString("N").Substring(0, 8),
            DocumentNumber = "1",
            BookDate = DateTimeOffset.Now,
            CreateDate = DateTimeOffset.Now,
            User = _user,
            Positions = new List<DocumentPositionBase>
            {
                new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Kaffee", Quantity = 1, QuantityUnit = new QuantityUnit("Stk"),
                    VatIdentification = 1, VatPercent = vatPercent, NetValue = 2.94m, GrossValue = 3.5m, TaxValue = 0.56m, BaseNetValue = 2.94m, BaseGrossValue = 3.5m,
                    BusinessTransactionType = BusinessTransactionType.Revenue }
            },
            Payments = new List<DocumentPayment>
            {
                new DocumentPayment { Amount = 3.5m, PaymentType = PaymentType.Cash, Caption = "Bar", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" }
            }
        };

        // The TSE transaction is started by CreateDocument; its number and start time go into the document.
        receipt.SetFiscalResponse(module.CreateDocument(DocumentType.Receipt, guid));
        return receipt;
    }

    /// <summary>
    /// The QR code must start with "V0;", the cash register id, the process type and "Beleg^", and
    /// end with the signature and the TSE public key, each separated by semicolons.
    /// </summary>
    private static void AssertSigned(TrustedFiscalModule module, FiscalResponse response)
    {
        Assert.False(string.IsNullOrEmpty(response.Signature));
        Assert.True(response.TseSignatureCounter() > 0);
        Assert.False(string.IsNullOrEmpty(response.TseSerial()));
        Assert.Equal("Kassenbeleg-V1", response.ProcessType());
        Assert.StartsWith("V0;" + module.ModulImplementation.GetUniqueCashRegisterId() + ";Kassenbeleg-V1;Beleg^", response.QrCode);
        Assert.EndsWith(";" + response.Signature + ";" + response.TsePublicKey(), response.QrCode);
    }

    [Fact]
    public void ConfigurationWithoutTseParametersIsReadAndEncrypted()
    {
        // TseParameter is null in the JSON; the assertion only passes if Encrypt leaves an empty
        // list, because Assert.Empty fails on null.
        var configuration = Newtonsoft.Json.JsonConvert.DeserializeObject<ClientConfigurationGermany>("{\"FiscalCountry\":\"Germany\",\"PrimaryTse\":{\"TseDriver\":3,\"TseParameter\":null}}")!;
        configuration.Encrypt(Guid.NewGuid());
        Assert.Empty(configuration.PrimaryTse.TseParameter);
    }

    [Fact]
    public void ReceiptWithAVatRateGermanyDoesNotKnowIsRefused()
    {
        var module = CreateModule(new TseConfiguration { TseDriver = TseDriver.TestTse });
        // The test TSE suffices here because the 12% rate should already be refused at position
        // level by ValidateDocument, whose error text names the standard rate.
        var invalid = NewReceipt(module, vatPercent: 12);

        Assert.Contains(module.ValidateDocument(invalid), e => e.Level == DocumentLevel.Position && e.ToString().Contains("Regelsteuersatz"));
    }

    [Fact]
    public void SubItemKeepsItsNetAmountInTheEndOfDayClosing()
    {
        // Sub-item amounts carry net and VAT only (DvSSCD-100); the closing keeps the net one.
        var subItem = new Tx.SubItem { AmountPerVatId = new Tx.VatAmountGrossOrNet { Id = 1, ExclVat = 2.94m, Vat = 0.56m } };
        var transaction = new Tx.Transaction
        {
            Head = new Tx.TransactionHead { Id = "1", Number = 1, TimestampEnd = DateTimeOffset.Now },
            Data = new Tx.Data { Lines = new List<Tx.Line> { new Tx.Line { Item = new Tx.Item { SubItems = new List<Tx.SubItem> { subItem } } } } }
        };
        var head = new Tx.CashPointClosingHead { Company = new Tx.Company { Location = new Tx.Location { CashRegister = new Tx.CashRegister() } } };

        var closing = TaxonomyGenerator.CreateEndOfDayCashPointClosing(NullLogger.Instance, head, null, new List<Tx.Transaction> { transaction }, 1);

        Assert.Equal(2.94m, closing.Transactions[0].Data.Lines[0].Item.SubItems[0].AmountPerVatId.ExclVat);
    }

    [Fact]
    public void NullReceiptMarkedWithoutAStartedTransactionIsStored()
    {
        // -99 marks a document whose transaction is started while storing; a null receipt starts none.
        var module = CreateModule(new TseConfiguration { TseDriver = TseDriver.TestTse });
        var nullReceipt = module.GetStartDocument(DateTimeOffset.Now, _user);
        // Both number and revision are set to -99, so the null receipt looks like a document whose
        // transaction is started at store time.
        nullReceipt.FiscalDocumentNumber = -99;
        nullReceipt.FiscalDocumentRevision = -99;

        Assert.Null(Record.Exception(() => module.StoreDocument(nullReceipt)));
    }

    [Fact]
    public void SwissbitCloudVendorInfoKeepsItsFourteenDigitCreationTimestampAndTheNullUpdateDelayOutsideTestMode()
    {
        const string json = "{\"transactionSignaturesPerMonth\":{},\"productType\":\"basic\",\"creditClientId\":\"c1\",\"createdAt\":20240131235959,"
            + "\"deactivatedAt\":null,\"certificationId\":\"BSI-K-TR-0000-2024\",\"publicKey\":\"key\",\"healthState\":\"started\",\"storageCapacity\":0,"
            + "\"storageUsed\":0,\"initializationState\":\"uninitialized\",\"timeUntilNextSelfTest\":0,\"numStartedTransactions\":0,\"maxStartedTransactions\":0,"
            + "\"createdSignatures\":0,\"numRegisteredClients\":0,\"maxRegisteredClients\":0,\"certificateExpirationDate\":0,\"maxUpdateDelay\":null,"
            + "\"softwareVersion\":\"1.0\",\"certificateChain\":\"pem\",\"serialNumber\":\"s1\",\"logTimeFormat\":\"UTC\",\"signatureAlgorithm\":\"ecdsa\",\"productTypeUsage\":null}";

        // The creation value 20240131235959 is above the Int32 range, so CreatedAt must hold a
        // 64-bit number for it to deserialize intact.
        var info = Newtonsoft.Json.JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.InfoVendorResponse>(json)!;

        Assert.Equal(20240131235959, info.CreatedAt);
        Assert.Null(info.MaxUpdateDelay);
    }

    [Fact]
    public void ReceiptIsSignedByTheSwissbitCloudConnectorStandIn()
    {
        // The process is killed as a whole tree because dotnet run starts the built program as a
        // child process.
        using var standIn = StartConnectorStandIn(out var connectorPort);
        try
        {
            var module = CreateSwissbitCloudModule(connectorPort, "TSE-TEST-1");
            AssertSigned(module, module.StoreDocument(NewReceipt(module)));
        }
        finally
        {
            standIn.Kill(entireProcessTree: true);
        }
    }

    [Fact]
    public void ReceiptIsStoredWhileTheConnectorIsUnreachableAndSignedLater()
    {
        using var standIn = StartConnectorStandIn(out var connectorPort);
        try
        {
            using var relay = new Relay(connectorPort);
            // Unreachable, the driver names the TSE by its configured serial (the offline folder's name): the connector's
            // serial, learned by a first till with the same ERS code (the stand-in shares the TSE per ERS code).
            var serial = ((TrustedFiscalModuleGermany)CreateSwissbitCloudModule(connectorPort, "TSE-TEST-1").ModulImplementation).Tse.TseSerial;
            // Only this second module goes through the relay, so stopping the relay cuts it off
            // while the first module and the connector keep running.
            var module = CreateSwissbitCloudModule(relay.Port, serial);
            var germany = (TrustedFiscalModuleGermany)module.ModulImplementation;
            var receipt = NewReceipt(module);

            // The relay stops only after NewReceipt has started the TSE transaction online, so
            // just the store step runs without a connection.
            relay.Stop();
            Assert.Equal("Tse not connected.", module.StoreDocument(receipt).Signature);
            Assert.Equal(1, germany.GetTseOpenofflineSignatureCount());
            // The open offline entry is keyed by the receipt's fiscal document number.
            Assert.Equal(new List<long> { receipt.FiscalDocumentNumber }, germany.GetOpenOfflineSignatures());

            relay.Start();
            germany.ProcessTseOpenOfflineSignatures(-1);
            Assert.Equal(0, germany.GetTseOpenofflineSignatureCount());
            // After the queue is processed, the receipt's transaction is no longer listed as
            // started at the TSE, which shows it was finished and signed.
            Assert.DoesNotContain(receipt.FiscalDocumentNumber, germany.Tse.ListStartedTransactions(module.UniqueClientId));
        }
        finally
        {
            standIn.Kill(entireProcessTree: true);
        }
    }

    private TrustedFiscalModule CreateSwissbitCloudModule(int connectorPort, string serial)
    {
        return CreateModule(new TseConfiguration
        {
            TseDriver = TseDriver.SwissbitCloud,
            TseParameter = new List<ConfigurationParameter>
            {
                new("TseConfiguredSerial", serial, false),
                new("ErsCode", "ERS-TEST-1", false),
                new("connectorUrl", $"http://127.0.0.1:{connectorPort}", false)
            }
        });
    }

    /// <summary>
    /// This walks up from this source file's folder until a folder containing stubs/TseClouds is
    /// found; at the file system root GetDirectoryName returns null and the search throws.
    /// </summary>
    private static Process StartConnectorStandIn(out int connectorPort)
    {
        var root = SourceFolder();
        while (!Directory.Exists(Path.Combine(root, "stubs", "TseClouds")))
        {
            // TrimEnd matters because GetDirectoryName of a path ending in a separator returns the
            // same folder, which would loop forever.
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar)) ?? throw new DirectoryNotFoundException("stubs/TseClouds");
        }

        connectorPort = TestClients.FreePort();
        // Three free ports are requested; only the connector port is kept, while the http and
        // proxy ports are passed on but never used here.
        var standIn = Process.Start(new ProcessStartInfo("dotnet",
            $"run --project \"{Path.Combine(root, "stubs", "TseClouds")}\" -- --http {TestClients.FreePort()} --proxy {TestClients.FreePort()} --connector {connectorPort}"));
        try
        {
            // The wait allows three minutes because dotnet run builds the project before starting
            // it.
            WaitForPort(connectorPort, TimeSpan.FromMinutes(3));
            return standIn;
        }
        catch
        {
            // If the port never opens, the started process is killed before rethrowing so it does
            // not outlive the test.
            standIn.Kill(entireProcessTree: true);
            throw;
        }
    }

    /// <summary>
    /// TCP relay to the connector stand-in: Stop makes the connector unreachable (port closed, open connections cut)
    /// without restarting it, Start brings it back on the same port.
    /// </summary>
    internal sealed class Relay : IDisposable
    {
        private readonly int _target;
        private readonly List<TcpClient> _connections = new();
        /// <summary>
        /// Each Start replaces the listener, and Stop stops only the latest one.
        /// </summary>
        private TcpListener _listener;

        public Relay(int target)
        {
            _target = target;
            Port = TestClients.FreePort();
            Start();
        }

        public int Port { get; }

        public void Start()
        {
            var listener = _listener = new TcpListener(IPAddress.Loopback, Port);
            // ReuseAddress lets Start bind the same port again after Stop, even while earlier
            // sockets on it are still closing.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            // Each accept loop captures its own listener, so a loop from before a Stop ends once
            // that listener stops.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        // Accepting throws once the listener is stopped, and the loop returns
                        // quietly.
                        client = await listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, _target);
                    lock (_connections)
                    {
                        _connections.AddRange(new[] { client, server });
                    }

                    // Close runs when either copy direction finishes, so one side closing tears
                    // down both sockets of the pair.
                    void Close(Task _)
                    {
                        client.Dispose();
                        server.Dispose();
                    }

                    _ = client.GetStream().CopyToAsync(server.GetStream()).ContinueWith(Close);
                    _ = server.GetStream().CopyToAsync(client.GetStream()).ContinueWith(Close);
                }
            });
        }

        public void Stop()
        {
            // Stopping the listener only refuses new connections. Disposing the tracked sockets
            // also cuts connections that are already open, which an HTTP client could otherwise
            // keep reusing to reach the connector.
            _listener.Stop();
            lock (_connections)
            {
                _connections.ForEach(c => c.Dispose());
                _connections.Clear();
            }
        }

        public void Dispose() => Stop();
    }

    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the search starts in the
    /// test project's source folder rather than the build output.
    /// </summary>
    private static string SourceFolder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

    /// <summary>
    /// A connection is tried every 500 ms. The exception filter stops catching once the timeout has
    /// passed, so the last SocketException reaches the caller instead of the loop running forever.
    /// </summary>
    internal static void WaitForPort(int port, TimeSpan timeout)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return;
            }
            catch (SocketException) when (watch.Elapsed < timeout)
            {
                Thread.Sleep(500);
            }
        }
    }
}
