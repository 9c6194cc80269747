using System.Net;
using Xunit;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Common;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.AuditLog;

// the stand-ins share the process-wide proxy and the trusted root store: test classes run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorleZo.Tests;

/// <summary>
/// Clients of one test class as the service joins them: each created through FiscalModuleManagement in a temporary
/// folder, its module built by FiscalModulCreator (with the given proxy setting), all disposed and deleted at the end.
/// </summary>
public sealed class TestClients : IDisposable
{
    private static int _number;
    private readonly List<TrustedFiscalModule> _modules = new();

    public TestClients(ProxyConfiguration proxyConfiguration = null)
    {
        Directory.CreateDirectory(Path.Combine(Folder, "Config"));
        CloudService = new CloudService(NullLogger.Instance, Folder, false, proxyConfiguration);
    }

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

    public CloudService CloudService { get; }

    public User User { get; } = new User("1", "Cashier", null, null, null) { TaxNumber = "69435151530" };

    /// <summary>
    /// A test client of the country with its tax number (and VAT number) and the country's configuration.
    /// </summary>
    public static FiscalClient Client(FiscalCountry country, IFiscalImplementationConfiguration configuration, string currency, string taxNumber = null, string vatNumber = null) => new FiscalClient
    {
        UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = country, TestClient = true, CompanyName = "Test company",
        CompanyIdentification = new[] { (CompanyIdentification.IdentificationType.TaxNumber, taxNumber), (CompanyIdentification.IdentificationType.VatNumber, vatNumber) }
            .Where(i => i.Item2 != null).Select(i => new CompanyIdentification { Type = i.Item1, Identification = i.Item2 }).ToArray(),
        StoreNumber = "1", TerminalNumber = "1", CashRegister = new CashRegister { CurrencyIsoCode = currency, Software = new Software { Brand = "TestPOS", Version = "1.0" } },
        FiscalModulImplementationConfiguration = configuration, TerminalParameter = new List<ConfigurationParameter>()
    };

    /// <summary>
    /// Creates the client and builds its module. Countries that fetch their signing certificate from the vendor cloud
    /// when initialized (certificateNames given; "Default" is the unnamed one) get a self-signed certificate in the
    /// client's certificate store instead and are created as already initialized; the others are initialized with
    /// their start document.
    /// </summary>
    public TrustedFiscalModule Create(FiscalClient client, params string[] certificateNames)
    {
        if (certificateNames.Length > 0)
        {
            client.InitializationDate = DateTimeOffset.Now;
            var store = new CertificateFileSystemStore(Path.Combine(Folder, client.UniqueClientId.ToString(), "certificates"), client.UniqueClientId);
            using var key = RSA.Create(2048);
            using var certificate = new CertificateRequest($"CN={client.CompanyName}, SERIALNUMBER={client.CompanyTaxNumber}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            foreach (var name in certificateNames)
            {
                store.StoreCertificate(new MemoryStream(certificate.Export(X509ContentType.Pfx, "pw")), "pw", true, name);
            }
        }

        var module = Build(client);
        if (certificateNames.Length == 0)
        {
            module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, User));
        }

        return module;
    }

    /// <summary>
    /// Creates the client and builds its module, not initialized, with the module's cloud credentials.
    /// </summary>
    public TrustedFiscalModule Build(FiscalClient client, string cloudApiKey = "", string cloudApiSecret = "")
    {
        var logger = NullLogger.Instance;
        var provider = new FileConfigurationProvider(Path.Combine(Folder, "Config", "fiscalService.config.json"), logger);
        new FiscalModuleManagement(logger, provider, Folder).CreateClient(client);
        var storage = new LocalFiscalDataStorageProvider(logger, client.UniqueClientId, new LocalMonitoringClient(CloudService), Folder);
        var auditLog = new LocalAuditLogStorageProvider(client.UniqueClientId, logger, Path.Combine(Folder, client.UniqueClientId.ToString()));
        var module = new FiscalModulCreator(provider, logger, CloudService).CreateFiscalModuleForClient(client.UniqueClientId, storage, auditLog, cloudApiKey, cloudApiSecret);
        _modules.Add(module);
        return module;
    }

    /// <summary>
    /// A receipt of one item (quantity 1) with the gross amount at the VAT rate, paid in cash; numbered in a sequence
    /// of the test run unless a number is given.
    /// </summary>
    public Document Receipt(TrustedFiscalModule module, decimal gross, int vatId, decimal vatPercent, string number = null)
    {
        number ??= Interlocked.Increment(ref _number).ToString();
        var net = Math.Round(gross / (1 + vatPercent / 100), 2);
        return new Document
        {
            UniqueClientId = module.UniqueClientId, DocumentGuid = Guid.NewGuid(), DocumentType = DocumentType.Receipt, DocumentId = "R-" + number,
            DocumentNumber = number, DocumentNumberSeries = "A", BookDate = DateTimeOffset.Now, CreateDate = DateTimeOffset.Now, User = User,
            Positions = new List<DocumentPositionBase>
            {
                new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Coffee", Quantity = 1, QuantityUnit = new QuantityUnit("PCS"), ItemType = ItemType.Article,
                    VatIdentification = vatId, VatPercent = vatPercent, GrossValue = gross, NetValue = net, TaxValue = gross - net, BaseGrossValue = gross, BaseNetValue = net,
                    BusinessTransactionType = BusinessTransactionType.Revenue }
            },
            Payments = new List<DocumentPayment> { new DocumentPayment { Amount = gross, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = module.FiscalClient.CashRegister.CurrencyIsoCode, UniqueReadablePaymentIdentifier = "P1" } }
        };
    }

    /// <summary>
    /// Stores the document as a point of sale does: CreateDocument first, then StoreDocument.
    /// </summary>
    public static FiscalResponse Store(TrustedFiscalModule module, Document document)
    {
        document.FiscalDocumentStartTime = module.CreateDocument(document.DocumentType, document.DocumentGuid).FiscalDocumentStartTime;
        return module.StoreDocument(document);
    }

    public void Dispose()
    {
        _modules.ForEach(m => m.Dispose());
        Directory.Delete(Folder, true);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Runs a stand-in program (stubs/) through its entry point on a background thread of the test process and waits
    /// until it listens on the port.
    /// </summary>
    public static void StartInProcess(Assembly standIn, int port, params string[] args)
    {
        new Thread(() => standIn.EntryPoint!.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
        for (var i = 0; i < 200; i++)
        {
            try { using var client = new TcpClient("127.0.0.1", port); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }

        throw new InvalidOperationException($"The stand-in {standIn.GetName().Name} did not start on port {port}.");
    }
}

/// <summary>
/// A host stand-in with fixed HTTPS host names (stubs/Authorities*), run in the test process. Its CONNECT proxy ends
/// the TLS of those hosts with its own certificate: the certificate is trusted for the test run (CurrentUser Root
/// store, removed again at the end) and the hosts are routed to the proxy through the process's default proxy (what
/// HTTPS_PROXY sets; the clients without a proxy setting of their own use it), while Proxy is the module's own
/// proxy setting (ProxyConfiguration) for the clients that read it.
/// </summary>
public abstract class AuthorityStandIn : IDisposable
{
    // a stand-in started twice in the process exports the same certificate: it stays trusted until the last one ends
    private static readonly Dictionary<string, int> TrustCount = new();
    private readonly X509Certificate2 _certificate;

    protected AuthorityStandIn(string standIn, params string[] hosts)
    {
        HttpPort = TestClients.FreePort();
        ProxyPort = TestClients.FreePort();
        var pem = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".pem");
        TestClients.StartInProcess(Assembly.Load(standIn), ProxyPort, "--http", HttpPort.ToString(), "--https", TestClients.FreePort().ToString(), "--proxy", ProxyPort.ToString(), "--export-cert", pem);
        _certificate = X509Certificate2.CreateFromPem(File.ReadAllText(pem));
        File.Delete(pem);
        lock (TrustCount)
        {
            TrustCount[_certificate.Thumbprint] = TrustCount.GetValueOrDefault(_certificate.Thumbprint) + 1;
            using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            root.Open(OpenFlags.ReadWrite);
            root.Add(_certificate);
        }

        HostRouting.Route(ProxyPort, hosts);
        Proxy = new ProxyConfiguration { Address = $"http://127.0.0.1:{ProxyPort}", ByPassOnLocal = true };
    }

    public int HttpPort { get; }

    public int ProxyPort { get; }

    public ProxyConfiguration Proxy { get; }

    public void Dispose()
    {
        lock (TrustCount)
        {
            if (--TrustCount[_certificate.Thumbprint] > 0)
                return;
            using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            root.Open(OpenFlags.ReadWrite);
            root.Remove(_certificate);
        }
    }
}

/// <summary>
/// The process's default proxy for the fixed host names of the stand-ins: each routed to its stand-in's proxy port
/// (or to a closed port: the host is unreachable); other addresses go the way they went before.
/// </summary>
public sealed class HostRouting : IWebProxy
{
    private static readonly Dictionary<string, Uri> Routes = new(StringComparer.OrdinalIgnoreCase);
    private static readonly object Lock = new();
    private static HostRouting _installed;
    private readonly IWebProxy _previous = HttpClient.DefaultProxy;

    public ICredentials Credentials { get; set; }

    public static void Route(int proxyPort, params string[] hosts)
    {
        lock (Lock)
        {
            hosts.ToList().ForEach(h => Routes[h] = new Uri($"http://127.0.0.1:{proxyPort}"));
            if (_installed == null)
            {
                _installed = new HostRouting();
                HttpClient.DefaultProxy = _installed;
                WebRequest.DefaultWebProxy = _installed;
            }
        }
    }

    /// <summary>
    /// The hosts answer no more (their connections go to a port no one listens on) until the result is disposed.
    /// </summary>
    public static IDisposable Unreachable(params string[] hosts)
    {
        Dictionary<string, Uri> before;
        lock (Lock)
        {
            before = hosts.ToDictionary(h => h, h => Routes.GetValueOrDefault(h));
        }

        Route(TestClients.FreePort(), hosts);
        return new Undo(() =>
        {
            lock (Lock)
            {
                before.ToList().ForEach(r => Routes[r.Key] = r.Value);
            }
        });
    }

    public Uri GetProxy(Uri destination)
    {
        lock (Lock)
        {
            return Routes.GetValueOrDefault(destination.Host) ?? _previous.GetProxy(destination);
        }
    }

    public bool IsBypassed(Uri host)
    {
        lock (Lock)
        {
            return Routes.GetValueOrDefault(host.Host) == null && _previous.IsBypassed(host);
        }
    }
}

internal sealed class Undo(Action undo) : IDisposable
{
    public void Dispose() => undo();
}
