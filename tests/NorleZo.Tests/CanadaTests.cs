using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Canada;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The WEB-SRM stand-in (stubs/WebSrmCanada) in the test process, its fixed hosts (test environment) routed to its proxy.
/// </summary>
public sealed class WebSrmCanadaStandIn : AuthorityStandIn
{
    public WebSrmCanadaStandIn() : base("WebSrmCanada", "cnfr.api.rq-fo.ca", "certificats.cnfr.api.rq-fo.ca", "cnfr.qr.mev-web.ca")
    {
    }
}

/// <summary>
/// The Canadian (Québec) module built by FiscalModulCreator: enrolled at WEB-SRM when initialized (SEV certificate,
/// user), its terminal kept in the vendor cloud (stubs/FiscalCloud); receipts signed and reported to the WEB-SRM stand-in.
/// In the "service" collection: the service's certificate store (ServiceHost) is the trusted store the module uses.
/// </summary>
[Collection("service")]
public class CanadaTests : IClassFixture<WebSrmCanadaStandIn>, IClassFixture<FiscalCloudStandIn>, IDisposable
{
    /// <summary>
    /// The GST number whose check digit passes, as the refusal test's comment describes; NewCanada
    /// uses it by default.
    /// </summary>
    private const string ValidGst = "123456782RT0001";
    private const string Qst = "5678912340TQ0001";
    private readonly TestClients _clients = new();

    public CanadaTests(ServiceHost host, WebSrmCanadaStandIn webSrm, FiscalCloudStandIn cloud)
    {
    }

    public void Dispose() => _clients.Dispose();

    /// <summary>
    /// The GST number is a parameter so one test can enrol a user whose transactions WEB-SRM
    /// refuses.
    /// </summary>
    private TrustedFiscalModule NewCanada(string gstNumber = ValidGst)
    {
        var configuration = new ClientConfigurationCanada
        {
            ActivitySubSector = "RES", CertificationCode = "FOB201999999", OperatorIdentificationNumber = "5678912340", OperatorAuthorizationCode = "D8T8-W8W8",
            BillingFileNumber = "ER0001", LocationTimeZone = "-05:00", RqPartnerId = "0000000000001FF2", SrsId = "0000000000003973", MainUserName = "Michel Untel",
            GstNumberUser = gstNumber, QstNumberUser = Qst, ApplicationVersionId = "00000000000045D6", ApplicationVersionPrevious = "1.0"
        };
        // Builds the client with CAD, which matches the currency of the receipts' payments.
        var client = TestClients.Client(FiscalCountry.Canada, configuration, "CAD");
        client.BusinessSector = BusinessSector.Hospitality;
        client.CompanyAddress = new Address { Street = "Rue Saint-Paul", StreetNumber = "12", City = "Montréal", PostalCode = "H2Y1Z4", CountryCode = "CAN" };

        // with the cloud credentials: the module keeps its terminal's device id in the vendor cloud
        var module = _clients.Build(client, FiscalCloudStandIn.Key, FiscalCloudStandIn.Secret);
        var start = module.GetStartDocument(DateTimeOffset.Now, _clients.User);
        // Set to the same application version the receipts carry.
        start.ApplicationVersion = "1.0";
        module.InitializeClient(start);
        return module;
    }

    /// <summary>
    /// A table-service receipt of one meal: 10.00 net, GST 5 % and QST 9.975 %, paid in cash.
    /// </summary>
    private Document Receipt(TrustedFiscalModule module, string number)
    {
        // The amounts are consistent: 5% of 10.00 gives 0.50 GST, and 9.975% of 10.00 gives
        // 0.9975, rounded to 1.00 QST, so the gross is 10.00 plus 0.50 plus 1.00, which is 11.50.
        return new Document
        {
            UniqueClientId = module.UniqueClientId, DocumentGuid = Guid.NewGuid(), DocumentType = DocumentType.Receipt, DocumentId = "R-" + number,
            DocumentNumber = number, DocumentNumberSeries = "A", BookDate = DateTimeOffset.Now, CreateDate = DateTimeOffset.Now, User = _clients.User,
            ApplicationVersion = "1.0", ServiceType = "TableService", CustomerCount = 2, DocumentIssueType = DocumentIssueType.Paper,
            Positions = new List<DocumentPositionBase>
            {
                new DocumentPositionItem { PositionNumber = 0, ItemId = "1", ItemCaption = "Poutine", Quantity = 1, QuantityUnit = new QuantityUnit("PCS"), ItemType = ItemType.Article,
                    VatIdentification = 1, VatPercent = 5, VatPercent2 = 9.975m, NetValue = 10m, TaxValue = 0.50m, TaxValue2 = 1.00m, GrossValue = 11.50m,
                    BaseNetValue = 10m, BaseGrossValue = 11.50m, BusinessTransactionType = BusinessTransactionType.Revenue }
            },
            Payments = new List<DocumentPayment> { new DocumentPayment { Amount = 11.50m, PaymentType = PaymentType.Cash, Caption = "Comptant", CurrencyIsoCode = "CAD", UniqueReadablePaymentIdentifier = "P1" } }
        };
    }

    private static JObject LookUpQrCode(string qrCode)
    {
        using var http = new HttpClient();
        return JObject.Parse(http.GetStringAsync(qrCode).GetAwaiter().GetResult());
    }

    [Fact]
    public void Utc_indicator_marks_daylight_saving_by_the_book_date_not_the_server_zone()
    {
        // The configured offset "-5:00" is written as "-05:00" in the indicator.
        var configuration = new ClientConfigurationCanada { LocationTimeZone = "-5:00" };
        var summer = new Document { BookDate = new DateTimeOffset(2024, 7, 1, 12, 0, 0, TimeSpan.FromHours(-4)) };
        var winter = new Document { BookDate = new DateTimeOffset(2024, 1, 15, 12, 0, 0, TimeSpan.FromHours(-5)) };

        // Only the book date decides the suffix: its July offset of -4 gives A and its January
        // offset of -5 gives N, whatever the server's own zone.
        Assert.Equal("-05:00A", summer.ToUtcIndicator(configuration));
        Assert.Equal("-05:00N", winter.ToUtcIndicator(configuration));
    }

    [Fact]
    public void Receipt_is_reported_to_WEB_SRM_with_signature_PSI_number_and_QR_code()
    {
        var module = NewCanada();
        Assert.Equal(FiscalClientState.Initialized, module.ModulImplementation.FiscalClientStatus.State);

        var first = TestClients.Store(module, Receipt(module, "1"));
        var second = TestClients.Store(module, Receipt(module, "2"));

        // 86 base64 characters plus two padding characters make 88, which encode 64 bytes.
        Assert.Matches("^[A-Za-z0-9+/]{86}==$", first.Signature);
        Assert.Empty(first.Errors());
        Assert.Matches(@"^\d{16}$", first.PsiNoTrans());
        // Each transaction gets its own 16-digit PSI number.
        Assert.NotEqual(first.PsiNoTrans(), second.PsiNoTrans());
        Assert.Equal("1", first.FiscalDocumentNumber);
        Assert.Equal("2", second.FiscalDocumentNumber);
        Assert.StartsWith("https://cnfr.qr.mev-web.ca?f=", first.QrCode);

        // WEB-SRM decrypts the QR data with its key and finds the transaction it keeps: the second chains to the first
        var reported = LookUpQrCode(second.QrCode);
        Assert.Equal(second.PsiNoTrans(), (string)reported["psiNoTrans"]);
        Assert.Equal("2", (string)reported["noTrans"]);
        Assert.Equal(first.Signature, (string)reported["transaction"]!["signa"]!["preced"]);
        // The amount due is reported signed and zero-padded: 11.50 becomes +000000011.50.
        Assert.Equal("+000000011.50", (string)reported["transaction"]!["mont"]!["mtdu"]);
        Assert.Equal("ARG", (string)reported["transaction"]!["modPai"]);
    }

    [Fact]
    public void Management_replaces_the_certificates_sends_the_user_report_and_leaves_WEB_SRM()
    {
        var module = NewCanada();
        var canada = (TrustedFiscalModuleCanada)module.ModulImplementation;
        TestClients.Store(module, Receipt(module, "1"));

        // Passing null replaces the certificates. The module stays initialized and the next
        // receipt is still accepted with a PSI number.
        var replaced = canada.GetOrReplaceCertificates(null);
        Assert.Equal(FiscalClientState.Initialized, canada.FiscalClientStatus.State);
        var afterReplace = TestClients.Store(module, Receipt(module, "2"));
        Assert.Empty(afterReplace.Errors());
        Assert.NotEmpty(afterReplace.PsiNoTrans());

        var report = canada.GetUserReportCanada(DateTime.Now.Year);
        Assert.Equal(ValidGst, report.BusinessIdentificationNumber);
        // The report counts both receipts, the one before and the one after the certificate
        // replacement.
        Assert.Equal(2, report.CountTransactions);
        Assert.Equal(afterReplace.FiscalDocumentNumber, report.LastFiscalDocumentNumber);
        Assert.NotEmpty(report.DigitalSignature);

        // Decommissioning returns the module to NotInitialized, after which storing a receipt
        // throws.
        canada.DecommissionClient(module.GetStartDocument(DateTimeOffset.Now, _clients.User));
        Assert.Equal(FiscalClientState.NotInitialized, canada.FiscalClientStatus.State);
        Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, Receipt(module, "3")));
    }

    [Fact]
    public void WEB_SRM_refusing_a_transaction_answers_with_its_error_and_no_PSI_number()
    {
        // the GST number's check digit is wrong: WEB-SRM registers the user (telling the number invalid) but refuses its transactions
        var module = NewCanada("123456789RT0001");

        var response = TestClients.Store(module, Receipt(module, "1"));

        // WEB-SRM's refusal comes back as exactly one error, tied to fiscal document 1 with return
        // code 93. The response then has no PSI number and no QR code.
        var error = Assert.Single(response.Errors());
        Assert.Equal("93", error.ReturnCode);
        Assert.Equal("1", error.FiscalDocumentNumber);
        Assert.Empty(response.PsiNoTrans() ?? "");
        Assert.Empty(response.QrCode ?? "");
        // The refusal is also written to the audit log, as a WEB-SRM error part with the message
        // "noTax|93".
        Assert.Contains(module.GetAuditLog(DateTime.Today, DateTime.Now.AddMinutes(1)), e => e.LogEntryType == LogEntryType.CanadaWebSRMErrorPart && e.Message == "noTax|93");
    }

    [Fact]
    public void A_revised_receipt_prints_the_correction_note_and_the_next_receipt_does_not()
    {
        var module = NewCanada();
        var first = Receipt(module, "1");
        TestClients.Store(module, first);
        var revised = Receipt(module, "2");
        // Referencing the first receipt as predecessor marks the second receipt as a revision of
        // it.
        revised.DocumentReference = new DocumentReference { DocumentGuid = first.DocumentGuid, DocumentNumber = first.DocumentNumber, DocumentBookDate = first.BookDate, DocumentType = DocumentType.Receipt, ReferenceType = ReferenceType.Predecessor };

        Assert.Equal("Facture corrigée", TestClients.Store(module, revised).PrintingFields["Np_RevisedReceiptPaid02"]);
        // A receipt without a reference gets no correction-note printing field.
        Assert.False(TestClients.Store(module, Receipt(module, "3")).PrintingFields.ContainsKey("Np_RevisedReceiptPaid02"));
    }
}
