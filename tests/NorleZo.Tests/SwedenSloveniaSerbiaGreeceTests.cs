using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Greece;
using NorleZo.Fiscalisation.Implementation.Serbia;
using NorleZo.Fiscalisation.Implementation.Slovenia;
using NorleZo.Fiscalisation.Implementation.Sweden;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The Swedish, Slovenian, Serbian and Greek host stand-in (stubs/AuthoritiesSwedenSloveniaSerbiaGreece) in the test
/// process, its fixed hosts routed to its proxy.
/// </summary>
public sealed class SwedenSloveniaSerbiaGreeceStandIn : AuthorityStandIn
{
    public SwedenSloveniaSerbiaGreeceStandIn() : base("AuthoritiesSwedenSloveniaSerbiaGreece",
        "s.srv4pos.com", "blagajne-test.fu.gov.si", "test-mydataapi.primer.gr", "einvoiceapiuat.impact.gr")
    {
    }
}

/// <summary>
/// Sweden (Axena cloud control unit), Slovenia (FURS), Serbia (E-SDC) and Greece (myDATA through Primer and Impact)
/// modules built by FiscalModulCreator, against the stand-in.
/// </summary>
public class SwedenSloveniaSerbiaGreeceTests : IClassFixture<SwedenSloveniaSerbiaGreeceStandIn>, IDisposable
{
    /// <summary>
    /// Kept for its HttpPort, which the Serbian tests need.
    /// </summary>
    private readonly SwedenSloveniaSerbiaGreeceStandIn _standIn;
    private readonly TestClients _clients;

    public SwedenSloveniaSerbiaGreeceTests(SwedenSloveniaSerbiaGreeceStandIn standIn)
    {
        _standIn = standIn;
        _clients = new TestClients(standIn.Proxy);
        // Eight digits, because the Slovenian validation refuses an operator without an
        // eight-digit tax number; Slovenian modules built on other clients must set it again.
        _clients.User.TaxNumber = "12345678";
    }

    public void Dispose() => _clients.Dispose();

    /// <summary>
    /// A client whose proxy setting points at a port no one listens on: its host is unreachable.
    /// </summary>
    private static TestClients Unreachable() => new(new ProxyConfiguration { Address = $"http://127.0.0.1:{TestClients.FreePort()}" });

    /// <summary>
    /// A Swedish client of an organisation of its own (the control unit numbers the receipts per organisation and register):
    /// nine random digits and the Luhn check digit.
    /// </summary>
    private static TrustedFiscalModule NewSweden(TestClients clients)
    {
        // Nine digits from 556000000 to 556999999, so each call most likely gives a different
        // organisation.
        var digits = Random.Shared.Next(556000000, 557000000).ToString();
        // Luhn sum: even positions are doubled and a product's digits are added; for 556000000,
        // 5×2=10 gives 1, then 5, then 6×2=12 gives 3, so the sum is 9.
        var sum = digits.Select((d, i) => (d - '0') * (i % 2 == 0 ? 2 : 1)).Sum(p => p / 10 + p % 10);
        // The check digit brings the sum up to a multiple of 10: (10 − 9) % 10 = 1 gives
        // 5560000001, and a sum ending in 0 gives 0 through the outer % 10.
        var organisation = digits + (10 - sum % 10) % 10;
        var client = TestClients.Client(FiscalCountry.Sweden, new ClientConfigurationSweden { CentralControlUnit = new ControlUnitConfiguration
        {
            ControlUnitDriver = ControlUnitDriver.AxenaCentralControlUnit,
            ControlUnitParameter = new List<ConfigurationParameter> { new("apiKey", "test-api-key", false) }
        } }, "SEK", vatNumber: "SE556123456701");
        // The same organisation number is added as both the business identification number and the
        // reseller identification, keeping the identifications the client already has.
        client.CompanyIdentification = client.CompanyIdentification.Concat(new[] { CompanyIdentification.IdentificationType.BusinessIdenticationNumber, CompanyIdentification.IdentificationType.Reseller }
            .Select(t => new CompanyIdentification { Type = t, Identification = organisation })).ToArray();
        // Built on the passed clients, so the unreachable test can use its own proxy.
        return clients.Create(client);
    }

    private static TrustedFiscalModule NewSlovenia(TestClients clients)
    {
        var client = TestClients.Client(FiscalCountry.Slovenia, new ClientConfigurationSlovenia { SoftwareCompanyTaxNumber = "10550488" }, "EUR", "10550488", "SI10550488");
        // An opening date in the past, the address and the cadastral and building parameters are
        // the premise data sent when the premise is registered.
        client.StoreOpeningDate = DateTime.Today.AddYears(-1);
        client.StoreAddress = new Address { Street = "Trg republike", StreetNumber = "1", City = "Ljubljana", PostalCode = "1000", Community = "Ljubljana", CountryCode = "SVN" };
        client.StoreParameter = new List<ConfigurationParameter> { new("CadastralNumber", "365", false), new("BuildingNumber", "12", false), new("BuildingSectionNumber", "3", false) };
        return clients.Create(client, "Default");
    }

    /// <summary>
    /// DoNotUseVSdc with the VDC URL sends requests to the SDC at the given local port; an unused
    /// port makes it unreachable.
    /// </summary>
    private TrustedFiscalModule NewSerbia(int port) => _clients.Create(
        TestClients.Client(FiscalCountry.Serbia, new ClientConfigurationSerbia { VdcUrl = $"http://127.0.0.1:{port}/api/v3", DoNotUseVSdc = true }, "RSD", "100000001"), "PosSupplierSerbia");

    private TrustedFiscalModule NewGreece(MyDataProviderType provider)
    {
        // The acquirer value depends on the provider; the remaining credentials, the template and
        // the activity are fixed test values.
        var client = TestClients.Client(FiscalCountry.Greece, new ClientConfigurationGreece { MyDataProviderType = provider, Username = "user", Password = "pw", LicenseKey = "licence",
            TemplateId = 3, Aquirer = provider == MyDataProviderType.Primer ? "viva" : "CommonWeb", BusinessActivity = "Cafe" }, "EUR", vatNumber: "EL123456789");
        // Adds the office identification without replacing what Client already set.
        client.CompanyIdentification = client.CompanyIdentification.Append(new CompanyIdentification { Type = CompanyIdentification.IdentificationType.CommercialRegisterNumberOffice, Identification = "1101" }).ToArray();
        client.CompanyParameter = new List<ConfigurationParameter> { new("REPRESENTATIVE_VATNUMBER", "123456789", false) };
        // Company and store share one address object, so changing one changes the other.
        client.CompanyAddress = client.StoreAddress = new Address { Street = "Ermou", StreetNumber = "1", PostalCode = "10563", City = "Athens", CountryCode = "GRC" };
        return _clients.Create(client);
    }

    /// <summary>
    /// Refund helper: with a null reference it stays a plain refund, and with a reference it
    /// becomes a cancellation of the referenced document.
    /// </summary>
    private Document Refund(TrustedFiscalModule module, DocumentReference reference)
    {
        // A negative amount with quantity −1 makes both the line and the total negative.
        var refund = _clients.Receipt(module, -120m, 1, 20);
        ((DocumentPositionItem)refund.Positions[0]).Quantity = -1;
        refund.CancellationDocument = reference != null;
        refund.DocumentReference = reference;
        return refund;
    }

    [Fact]
    public void Sweden_receipt_is_registered_at_the_control_unit()
    {
        var module = NewSweden(_clients);
        Assert.IsType<TrustedFiscalModuleSweden>(module.ModulImplementation);

        // Two receipts in a row; the control unit must give each its own signature.
        var first = TestClients.Store(module, _clients.Receipt(module, 125m, 1, 25));
        var second = TestClients.Store(module, _clients.Receipt(module, 56m, 2, 12));

        // The signature is 40 uppercase hex characters, and it must change from one receipt to the
        // next.
        Assert.Matches("^[0-9A-F]{40}$", first.Signature);
        Assert.NotEqual(first.Signature, second.Signature);
        Assert.Matches(@"^NZCCU\d{7}$", first.ControlUnitSerial());
        // The error text is passed as the message so a failure shows it.
        Assert.True(string.IsNullOrEmpty(first.ErrorDescription), first.ErrorDescription);
    }

    [Fact]
    public void Sweden_control_unit_unreachable_answers_with_the_error_for_the_cashier()
    {
        using var clients = Unreachable();
        var module = NewSweden(clients);

        // For Sweden an unreachable control unit does not make Store throw; the response carries
        // the failure instead.
        var response = TestClients.Store(module, clients.Receipt(module, 125m, 1, 25));

        // No signature, a technical error description and a message for the cashier.
        Assert.True(string.IsNullOrEmpty(response.Signature));
        Assert.StartsWith("CCU communication error", response.ErrorDescription);
        Assert.Contains("cloud control unit", response.UserMessage);
    }

    [Fact]
    public void Slovenia_invoice_registers_the_premise_and_gets_its_EOR()
    {
        var module = NewSlovenia(_clients);
        Assert.IsType<TrustedFiscalModuleSlovenia>(module.ModulImplementation);

        var response = TestClients.Store(module, _clients.Receipt(module, 12.20m, 1, 22));

        // The EOR from FURS is a GUID returned as the signature, with a 32-hex protective mark and
        // a 60-digit QR code.
        Assert.True(Guid.TryParse(response.Signature, out _), response.Signature);
        Assert.Matches("^[0-9a-f]{32}$", response.ProtectiveMark());
        Assert.Matches(@"^\d{60}$", response.QrCode);
    }

    [Fact]
    public void Slovenia_invoice_without_a_payments_list_gets_its_EOR()
    {
        var module = NewSlovenia(_clients);
        var invoice = _clients.Receipt(module, 12.20m, 1, 22);
        invoice.DocumentType = DocumentType.Invoice;
        // Payments set to null on an invoice must still be accepted and signed.
        invoice.Payments = null;

        var response = TestClients.Store(module, invoice);

        Assert.True(Guid.TryParse(response.Signature, out _), response.Signature);
    }

    [Fact]
    public void Slovenia_invoice_with_one_of_two_positions_referenced_gets_its_EOR()
    {
        var module = NewSlovenia(_clients);
        var earlier = _clients.Receipt(module, 12.20m, 1, 22);
        TestClients.Store(module, earlier);
        var receipt = _clients.Receipt(module, 12.20m, 1, 22);
        // The position is taken from a new receipt and renumbered to 1, then refers to position 0
        // of the earlier stored receipt as its predecessor.
        var referenced = _clients.Receipt(module, 12.20m, 1, 22).Positions[0];
        referenced.PositionNumber = 1;
        referenced.PositionReference = new DocumentPositionReference { ReferenceType = ReferenceType.Predecessor, DocumentType = DocumentType.Receipt, StoreNumber = "1",
            TerminalNumber = "1", DocumentNumber = earlier.DocumentNumber, DocumentBookDate = earlier.BookDate, PositionNumber = 0 };
        receipt.Positions.Add(referenced);
        // The payment is raised to 24.40, the sum of the two 12.20 positions, so the totals still
        // balance.
        receipt.Payments[0].Amount = 24.40m;

        var response = TestClients.Store(module, receipt);

        Assert.True(Guid.TryParse(response.Signature, out _), response.Signature);
    }

    [Fact]
    public void Slovenia_FURS_unreachable_fails_the_store()
    {
        using var clients = Unreachable();
        // A fresh TestClients has a new user, so the eight-digit tax number must be set again or
        // validation would fail before any send.
        clients.User.TaxNumber = "12345678";
        var module = NewSlovenia(clients);

        // Unlike Sweden, an unreachable FURS makes Store throw.
        var e = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, clients.Receipt(module, 12.20m, 1, 22)));
        Assert.StartsWith("Error communicating with service", e.Message);
    }

    [Fact]
    public void Slovenia_operator_without_an_8_digit_tax_number_is_refused()
    {
        var module = NewSlovenia(_clients);
        var receipt = _clients.Receipt(module, 12.20m, 1, 22);
        // A three-digit operator tax number is caught by validation before any send.
        receipt.User = new User("2", "Cashier 2") { TaxNumber = "123" };

        Assert.Contains(module.ValidateDocument(receipt), e => e.ToString().Contains("8 numbers"));
    }

    [Fact]
    public void Serbia_invoice_is_signed_and_counted_by_the_SDC()
    {
        var module = NewSerbia(_standIn.HttpPort);
        Assert.IsType<TrustedFiscalModuleSerbia>(module.ModulImplementation);

        var response = TestClients.Store(module, _clients.Receipt(module, 120m, 1, 20));

        // The store response carries the SDC's invoice number and counter extension.
        Assert.False(string.IsNullOrEmpty(response.InvoiceNr()));
        Assert.Equal("ПП", response.InvoiceCounterExtension());
        var tax = Assert.Single(response.TaxPositions);
        // One tax position: label Ђ at 20%, with tax 20 on the 120 gross (120 × 20 / 120).
        Assert.Equal(("Ђ", 20m, 20m), (tax.VatLabel, tax.VatPercent1, tax.VatAmount));
        Assert.StartsWith("https://tap.sandbox.suf.purs.gov.rs/v/?vl=", response.VerificationUrl());
    }

    [Fact]
    public void Serbia_SDC_refusing_a_refund_of_an_invoice_it_did_not_issue_fails_the_store()
    {
        var module = NewSerbia(_standIn.HttpPort);
        // The referenced number was never issued by this SDC, so it refuses the refund and Store
        // throws.
        var refund = Refund(module, new DocumentReference { ReferenceType = ReferenceType.Cancellation, DocumentType = DocumentType.Receipt, StoreNumber = "1", TerminalNumber = "1",
            DocumentNumber = "AAAAAAAA-AAAAAAAA-999", DocumentBookDate = DateTimeOffset.Now });

        var e = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, refund));
        Assert.Equal("Request to vdc failed.", e.Message);
    }

    [Fact]
    public void Serbia_SDC_unreachable_fails_the_store()
    {
        // Nothing listens on the free port, so the SDC connection fails.
        var module = NewSerbia(TestClients.FreePort());

        var e = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, _clients.Receipt(module, 120m, 1, 20)));
        Assert.Equal("Connection to SDC broken.", e.Message);
    }

    [Fact]
    public void Serbia_refund_without_reference_is_refused()
    {
        var module = NewSerbia(_standIn.HttpPort);
        var refund = Refund(module, null);

        // The check runs at validation, before any call to the SDC.
        Assert.Contains(module.ValidateDocument(refund), e => e.ToString().Contains("Reference for reprint/refund must be set."));
    }

    [Fact]
    public void Greece_invoice_gets_its_MARK_UID_and_authentication_code_from_myDATA()
    {
        var module = NewGreece(MyDataProviderType.Primer);
        Assert.IsType<TrustedFiscalModuleGreece>(module.ModulImplementation);

        var response = TestClients.Store(module, _clients.Receipt(module, 12.40m, 1, 24));

        // The MARK is numeric, and it is returned as the signature.
        Assert.Matches(@"^\d+$", response.Signature);
        Assert.Matches("^[0-9A-F]{40}$", response.InvoiceUid());
        Assert.False(string.IsNullOrEmpty(response.AuthenticationCode()));
        // The QR code is the provider's search link followed by the invoice UID.
        Assert.Equal("https://www.primer.gr/mydatasearch/" + response.InvoiceUid(), response.QrCode);
    }

    [Fact]
    public void Greece_service_password_is_stored_encrypted_and_a_receipt_still_gets_its_MARK()
    {
        var module = NewGreece(MyDataProviderType.Primer);
        // The password is read back from the client configuration after the module was created.
        var password = ((ClientConfigurationGreece)module.FiscalClient.FiscalModulImplementationConfiguration).Password;

        Assert.True(PasswordEncryption.IsEncryptedPasswordString(password));
        // Decryption is keyed on the client's UniqueClientId and returns the plain password "pw"
        // that was configured.
        Assert.Equal("pw", ConfigurationProviderBase.DecryptString(module.FiscalClient.UniqueClientId, password));
        // The encrypted password still works against the service.
        Assert.Matches(@"^\d+$", TestClients.Store(module, _clients.Receipt(module, 12.40m, 1, 24)).Signature);
    }

    [Fact]
    public void Greece_invoice_sent_twice_is_refused_by_Primer_and_answered_with_the_first_MARK_by_Impact()
    {
        var primer = NewGreece(MyDataProviderType.Primer);
        TestClients.Store(primer, _clients.Receipt(primer, 12.40m, 1, 24, "9001"));
        // MyDataProviderType.Primer refuses the resent number 9001, and Store throws.
        var refused = Assert.Throws<InvalidOperationException>(() => TestClients.Store(primer, _clients.Receipt(primer, 12.40m, 1, 24, "9001")));
        Assert.Equal("Error sending data to e-invoice portal.", refused.Message);

        var impact = NewGreece(MyDataProviderType.Impact);
        var first = TestClients.Store(impact, _clients.Receipt(impact, 12.40m, 1, 24, "9002"));
        // MyDataProviderType.Impact answers the resent number 9002 with the MARK it gave the first
        // time.
        Assert.Equal(first.Signature, TestClients.Store(impact, _clients.Receipt(impact, 12.40m, 1, 24, "9002")).Signature);
    }

    [Fact]
    public void Greece_service_item_is_reported_to_myDATA_as_income_from_services()
    {
        var module = NewGreece(MyDataProviderType.Primer);
        var receipt = _clients.Receipt(module, 12.40m, 1, 24);
        ((DocumentPositionItem)receipt.Positions[0]).ItemType = ItemType.Service;

        TestClients.Store(module, receipt);

        // The request the module stored for the document is found by its GUID under the storage
        // base path; Single fails if there is none or more than one.
        var request = File.ReadAllText(Directory.GetFiles(module.FiscalStorageProvider.StorageBasePath, "*" + receipt.DocumentGuid + "*request*", SearchOption.AllDirectories).Single());
        // A service line must be classified as category1_3, and no line may fall back to
        // category1_2.
        Assert.Contains("\"classificationCategory\": \"category1_3\"", request);
        Assert.DoesNotContain("category1_2", request);
    }

    [Fact]
    public void Greece_card_payment_without_card_data_is_refused()
    {
        var module = NewGreece(MyDataProviderType.Primer);
        var receipt = _clients.Receipt(module, 12.40m, 1, 24);
        // A credit card payment needs CardData, so validation must refuse a payment without it.
        receipt.Payments[0].PaymentType = PaymentType.CreditCard;

        Assert.Contains(module.ValidateDocument(receipt), e => e.ToString().Contains("CardData"));
    }
}
