using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.France.Archive;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Tests;

/// <summary>
/// Starts the RKSV signature device stand-in (stubs/SignatureDevicesAustria) once, in this process, on a free
/// 127.0.0.1 port, through its own entry point.
/// </summary>
public class SignatureDevicesAustriaStandIn
{
    public SignatureDevicesAustriaStandIn() => TestClients.StartInProcess(typeof(SignatureDevicesAustria.KeyStore).Assembly, Port, Port.ToString());

    public int Port { get; } = TestClients.FreePort();

    /// <summary>A configuration signing with an A-Trust HSM account of its own on the stand-in.</summary>
    public ClientConfigurationAustria ATrustHsm() => new()
    {
        SignDeviceConfiguration = new List<SignDeviceConfiguration> { new SignDeviceConfiguration { SignDeviceDriver = SignDeviceDriver.ATrustHsm, SignDeviceParameter = new List<ConfigurationParameter>
        {
            new("username", "u" + Guid.NewGuid().ToString("N"), false), new("password", "secret", false), new("testUrl", $"http://127.0.0.1:{Port}/asignrkonline/v2/", false)
        } } }
    };
}

/// <summary>
/// The Austrian (RKSV, against the signature device stand-in) and French (NF525) modules built by FiscalModulCreator.
/// </summary>
public class AustriaFranceTests : IClassFixture<SignatureDevicesAustriaStandIn>, IDisposable
{
    /// <summary>
    /// xUnit creates a new test class instance per test, so each test gets its own TestClients, and
    /// Dispose releases it when the test ends.
    /// </summary>
    private readonly TestClients _clients = new();
    private readonly User _user = new User("1", "Cashier", null, null, null);
    private readonly int _port;

    public AustriaFranceTests(SignatureDevicesAustriaStandIn standIn) => _port = standIn.Port;

    public void Dispose() => _clients.Dispose();

    private TrustedFiscalModule NewAustria(string driver = "ATrustHsm", int? port = null)
    {
        // Every driver talks to the same host. Only the path differs: the A-Trust HSM driver
        // appends its own path to form testUrl, while the other drivers take this base URL.
        var url = $"http://127.0.0.1:{port ?? _port}/";
        var parameters = driver switch
        {
            "ATrustHsm" => new List<ConfigurationParameter> { new("username", "u" + Guid.NewGuid().ToString("N"), false), new("password", "secret", false), new("testUrl", url + "asignrkonline/v2/", false) },
            "ATrustHsmLocal" => new List<ConfigurationParameter> { new("baseUrl", url, false), new("keyLabel", Guid.NewGuid().ToString("N"), false), new("username", "u", false), new("password", "p", false) },
            _ => new List<ConfigurationParameter> { new("baseUrl", url, false), new("keyId", Guid.NewGuid().ToString("N"), false), new("username", "u", false), new("password", "p", false) }
        };
        var module = _clients.Build(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.Austria, CompanyName = "Test company",
            StoreNumber = "1", TerminalNumber = "1", CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
            CompanyIdentification = new[] { new CompanyIdentification { Type = IdentificationType.VatNumber, Identification = "ATU12345678" } },
            FiscalModulImplementationConfiguration = new ClientConfigurationAustria
            {
                SignDeviceConfiguration = new List<SignDeviceConfiguration> { new SignDeviceConfiguration { SignDeviceDriver = Enum.Parse<SignDeviceDriver>(driver), SignDeviceParameter = parameters } }
            }
        });
        // The start document is signed first, so it becomes receipt 1 of the chain and the DEP's
        // first entry. That is why the tests expect their own receipts to be numbered from 2.
        module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, _user));
        return module;
    }

    [Fact]
    public void France_client_without_store_number_gets_a_validation_error()
    {
        var client = CountryJobs.France();
        client.StoreNumber = null;
        // The client from CountryJobs.France() is otherwise valid, so the store-number rule is the
        // only one under test.
        Assert.Contains(TrustedFiscalModule.GetFiscalCountryProperties(FiscalCountry.France).ValidateClient(client), e => e.ErrorText.Contains("Store number must be 5 digits"));
    }

    /// <summary>
    /// With storeCertificate false, the module is returned built but not initialized, so a test can
    /// observe what happens when it is initialized without a signing certificate.
    /// </summary>
    private TrustedFiscalModule NewFrance(bool storeCertificate = true)
    {
        var module = _clients.Build(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.France, CompanyName = "Test company",
            StoreNumber = "00012", TerminalNumber = "1", LegalForm = "SAS", Capital = 10000m,
            CompanyAddress = new Address { Street = "Rue de Rivoli", StreetNumber = "1", PostalCode = "75001", City = "Paris", CountryCode = "FR" },
            CashRegister = new CashRegister { CurrencyIsoCode = "EUR", Software = new Software { Brand = "TestPos", Version = "6.0" } },
            CompanyIdentification = new[]
            {
                new CompanyIdentification { Type = IdentificationType.VatNumber, Identification = "FR12345678901" },
                new CompanyIdentification { Type = IdentificationType.BusinessIdenticationNumber, Identification = "123456789" },
                new CompanyIdentification { Type = IdentificationType.StatisticalClassification, Identification = "5610A" },
                new CompanyIdentification { Type = IdentificationType.CommercialRegisterNumber, Identification = "RCS Paris 123456789" }
            },
            FiscalModulImplementationConfiguration = new ClientConfigurationFrance { CertificateNumber = "0042", CertifiedVersions = "6.0" }
        });
        // The certificate must be stored before InitializeClient. Otherwise the initialization's
        // signed entry cannot be produced and initialization throws, as the last test shows.
        if (storeCertificate)
        {
            using var ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            // The certificate is valid from one day ago to one year ahead, so it already covers
            // DateTimeOffset.Now when used.
            using var certificate = new CertificateRequest("CN=Test NF525", ecdsa, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            using var pfx = new MemoryStream(certificate.Export(X509ContentType.Pfx, "pw"));
            // The certificate is exported as a password-protected PFX and passed to the module
            // with the same password.
            module.ModulImplementation.StoreExternalCertificate(pfx, "pw");
            module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, _user));
        }

        return module;
    }

    /// <summary>
    /// Builds a one-position cash receipt. The tax is gross minus net, so 12 and 10 give a tax of
    /// 2. A gross of 0 instead produces no positions, no payments and a PositionCount of 0, which
    /// is the shape used for null receipts.
    /// </summary>
    private Document Receipt(TrustedFiscalModule module, decimal gross, decimal net, int vatId, decimal vatPercent, DocumentType type = DocumentType.Receipt) => new Document
    {
        UniqueClientId = module.FiscalClient.UniqueClientId, DocumentGuid = Guid.NewGuid(), DocumentType = type, DocumentId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 8),
        DocumentNumber = "1", BookDate = DateTimeOffset.Now, CreateDate = DateTimeOffset.Now, User = _user, PositionCount = gross == 0 ? 0u : 1u,
        Positions = gross == 0 ? new List<DocumentPositionBase>() : new List<DocumentPositionBase>
        {
            new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Coffee", Quantity = 2, QuantityUnit = new QuantityUnit("PC"),
                VatIdentification = vatId, VatPercent = vatPercent, NetValue = net, GrossValue = gross, TaxValue = gross - net, BaseNetValue = net, BaseGrossValue = gross, BusinessTransactionType = BusinessTransactionType.Revenue }
        },
        Payments = gross == 0 ? new List<DocumentPayment>() : new List<DocumentPayment> { new DocumentPayment { Amount = gross, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "P1" } }
    };

    [Fact]
    public void Austria_receipts_are_signed_into_the_rksv_chain_and_written_to_the_dep()
    {
        var module = NewAustria();
        var austria = (TrustedFiscalModuleAustria)module.ModulImplementation;
        var first = TestClients.Store(module, Receipt(module, 12m, 10m, 1, 20));
        var second = TestClients.Store(module, Receipt(module, 11m, 10m, 2, 10));

        var line1 = new ReceiptLine(first.QrCode, "", false);
        var line2 = new ReceiptLine(second.QrCode, "", false);
        // The start receipt holds number 1, so the two stored receipts get numbers 2 and 3.
        Assert.Equal(2, first.FiscalisationDocumentNumber);
        Assert.Equal(3, second.FiscalisationDocumentNumber);
        // The VAT id selects the QR amount field: the 20% receipt with id 1 lands in the normal
        // amount, and the 10% receipt with id 2 lands in the first reduced amount.
        Assert.Equal(12m, line1.AmountNormal);
        Assert.Equal(11m, line2.AmountReduced1);
        Assert.Equal("AT1", line1.CertificateIssuer);
        // The second receipt's previous-signature field must equal the chaining value computed
        // from the first receipt's compact DEP string.
        Assert.Equal(ReceiptLine.GetChainingValue(line1.ToCompactDepString()), line2.PreviousSignature);
        Assert.Equal(line2.Signature, second.Signature);
        var aesKey = RevenueEncryption.FromBase64Key(((ClientConfigurationAustria)module.FiscalClient.FiscalModulImplementationConfiguration).AesKey);
        // The encrypted turnover is a running total in cents: 12.00 plus 11.00 gives 2300. It is
        // decrypted with the AES key stored in the client configuration, together with the
        // register id and receipt number.
        Assert.Equal(2300, RevenueEncryption.DecryptBase64(line2.EncryptedTurnover, line2.CashRegisterId, line2.ReceiptNumber, aesKey));

        var dep = austria.ExportDep(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1));
        // The DEP holds three receipts: the start receipt followed by the two test receipts.
        Assert.Equal(3, dep.ReceiptGroups[0].Receipts.Length);
        Assert.Equal(austria.GetStartReceipt(), dep.ReceiptGroups[0].Receipts[0]);
        using var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(dep.ReceiptGroups[0].SignatureCertificate));
        using var key = certificate.GetECDsaPublicKey();
        // A DEP entry has the form header.payload.signature. The ES256 signature covers the ASCII
        // bytes of the first two parts joined by a dot, and the third part is its base64url
        // encoding. This is checked against the group's certificate.
        var parts = dep.ReceiptGroups[0].Receipts[2].Split('.');
        Assert.True(key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), NorleZo.Common.Base64UrlEncode.FromBase64UrlString(parts[2]), HashAlgorithmName.SHA256));
    }

    [Theory]
    [InlineData("ATrustHsmLocal", "AT1")]
    [InlineData("PrimeSignHsm", "AT3")]
    public void Austria_signs_with_the_local_hsm_and_primesign(string driver, string issuer)
    {
        var module = NewAustria(driver);
        var line = new ReceiptLine(TestClients.Store(module, Receipt(module, 12m, 10m, 1, 20)).QrCode, "", false);
        Assert.True(line.SignatureValid);
        Assert.Equal(issuer, line.CertificateIssuer);
    }

    [Fact]
    public void Austria_training_null_receipts_month_receipts_and_dep131()
    {
        var module = NewAustria();
        var austria = (TrustedFiscalModuleAustria)module.ModulImplementation;
        var training = Receipt(module, 12m, 10m, 1, 20);
        training.IsTraining = true;
        // A training receipt carries the fixed training marker in place of encrypted turnover.
        Assert.Equal(ReceiptLine.TrainingTurnover, new ReceiptLine(TestClients.Store(module, training).QrCode, "", false).EncryptedTurnover);
        // A gross of 0 with DocumentType.NullReceipt produces an empty receipt.
        var nullReceipt = TestClients.Store(module, Receipt(module, 0, 0, 1, 20, DocumentType.NullReceipt));
        var monthReceipts = austria.GetMonthReceipts(null, null);
        // Of the receipts stored here, only the null receipt counts as a month receipt. Its
        // signature is the third dot-separated part of that entry.
        Assert.Single(monthReceipts);
        Assert.Equal(nullReceipt.Signature, monthReceipts[0].Split('.')[2]);
        using var stream = new MemoryStream();
        austria.ExportDep131(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), stream);
        // The DEP131 export writes text whose first header columns are checked, into the caller's
        // stream.
        Assert.StartsWith("UniqueClientId;DocumentType", Encoding.UTF8.GetString(stream.ToArray()));
    }

    [Fact]
    public void Austria_receipt_with_unreachable_device_is_stored_as_device_failed()
    {
        // A freshly chosen free port has nothing listening, so signing fails and the receipt is
        // still stored, marked with the device-failed signature and print message.
        var module = NewAustria(port: TestClients.FreePort());
        var response = TestClients.Store(module, Receipt(module, 12m, 10m, 1, 20));
        Assert.Equal(ReceiptLine.SignatureDeviceFailed, response.Signature);
        Assert.Equal("Sicherheitseinrichtung ausgefallen", response.PrintMessage);
    }

    [Fact]
    public void Austria_validation_refuses_a_wrong_vat_rate_and_finanzonline_needs_the_cloud()
    {
        var module = NewAustria();
        // A gross of 11.9 on a net of 10 matches 19%, a rate the Austrian validation rejects.
        Assert.Contains(module.ValidateDocument(Receipt(module, 11.9m, 10m, 1, 19)), e => e.ErrorText.Contains("incorrect percentage"));
        // This client was built without cloud credentials, so registration throws instead of
        // contacting FinanzOnline.
        Assert.Throws<InvalidOperationException>(() => ((TrustedFiscalModuleAustria)module.ModulImplementation).RegisterCashRegister());
    }

    [Fact]
    public void France_receipts_are_chained_and_a_closing_writes_signed_grand_totals_and_a_verifiable_archive()
    {
        var module = NewFrance();
        var france = (TrustedFiscalModuleFrance)module.ModulImplementation;
        var first = TestClients.Store(module, Receipt(module, 12m, 10m, 1, 20));
        var secondDocument = Receipt(module, 5.5m, 5.21m, 3, 5.5m);
        var second = TestClients.Store(module, secondDocument);
        // The signed data starts with VAT id 3 and then amounts in cents: 5.50 gross, 5.21 net,
        // followed by two 5.50 values.
        Assert.StartsWith("3:550:521:550,550,", second.SignedData());
        // It ends with the store and terminal joined by a dash, the expected value 2, the document
        // type, the chaining flag Y and the first receipt's signature.
        Assert.EndsWith(",00012-1,2,Receipt,Y," + first.Signature, second.SignedData());
        Assert.True(france.VerifySignature(Encoding.UTF8.GetBytes(second.SignedData()), second.Signature, true));
        // The SIRET is the nine-digit business identification number followed by the five-digit
        // store number.
        Assert.Equal("12345678900012", first.Siret());
        Assert.Equal(4, first.FiscalMark().Length);

        // The first reprint of a document reports a reprint count of 1.
        Assert.Equal(1, module.ReprintDocument(secondDocument.DocumentGuid, _user, "customer").ReprintCount());
        module.AddAuditLog(LogEntryType.UserLogin, DateTime.Now, true, out _, "login", null, _user);
        var closing = module.ClosingCashPointClose(_user);
        // The closing signs grand totals in cents: 12.00 plus 5.50 gives 1750.
        Assert.Contains(",1750,1750,1750,", closing.SignedData());

        var log = france.GetEventLog(DateTime.Today, DateTime.Today);
        Assert.Contains(log, e => e.EventCode == (int)LogEntryType.UserLogin);
        // Every event after the first must be chained; the first entry is left out of the check.
        Assert.All(log.Skip(1), e => Assert.Equal('Y', e.SignatureChaining));

        var archives = france.GetFrenchArchives(DateTime.Today, DateTime.Today.AddDays(1)).ToList();
        Assert.Single(archives);
        var archive = JsonConvert.DeserializeObject<FrenchArchive>(archives[0]);
        Assert.Equal(2, archive.Documents.Count(d => d.Document.DocumentType == DocumentType.Receipt));
        // The archive's day grand total is 17.5, the sum of the two receipts.
        Assert.Equal(17.5m, archive.GrandTotals.Single(g => g.Type == GrandTotalType.Day).GrossGrandTotal);
        Assert.Empty(france.VerifyFiscalArchive(archive, null));
        Assert.True(france.VerifySignature(archives[0]));
        // Changing one amount in the archive text makes its signature check fail.
        Assert.False(france.VerifySignature(archives[0].Replace("\"GrossGrandTotal\":17.5", "\"GrossGrandTotal\":17.6")));

        // Changing the cents inside a grand total's signed data makes the archive check report
        // errors.
        archive.GrandTotals[0].SignatureData = archive.GrandTotals[0].SignatureData.Replace(",1750,", ",1751,");
        Assert.NotEmpty(france.VerifyFiscalArchive(archive, null));
    }

    [Fact]
    public void France_refuses_a_client_without_certificate_number_and_a_receipt_without_signing_certificate()
    {
        // A France configuration without a certificate number, and a client with no company data,
        // are rejected when built.
        Assert.Throws<ValidationException>(() => _clients.Build(new FiscalClient
        {
            UniqueClientId = Guid.NewGuid(), LicenseConsumerId = Guid.NewGuid(), FiscalCountry = FiscalCountry.France, StoreNumber = "00012", TerminalNumber = "1",
            FiscalModulImplementationConfiguration = new ClientConfigurationFrance()
        }));
        // nothing is logged or signed unsigned: without the client's signing certificate (and no cloud to fetch it) the
        // initialization's JET entry cannot be signed
        var module = NewFrance(storeCertificate: false);
        // The exception's message must say the cloud cannot be reached.
        var exception = Assert.Throws<InvalidOperationException>(() => module.InitializeClient(module.GetStartDocument(DateTimeOffset.Now, _user)));
        Assert.Contains("Cloud connection not possible", exception.Message);
    }
}
