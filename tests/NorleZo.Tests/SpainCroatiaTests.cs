using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Croatia;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The Spanish and Croatian authority stand-in (stubs/AuthoritiesSpainCroatia) in the test process, its fixed
/// authority hosts routed to its proxy.
/// </summary>
public sealed class SpainCroatiaStandIn : AuthorityStandIn
{
    public SpainCroatiaStandIn() : base("AuthoritiesSpainCroatia",
        "prewww1.aeat.es", "prewww10.aeat.es", "tbai-prep.egoitza.gipuzkoa.eus", "pruesarrerak.bizkaia.eus", "pruebas-ticketbai.araba.eus", "cistest.apis-it.hr")
    {
    }
}

/// <summary>
/// Spain (VERI*FACTU, TicketBAI) and Croatia (CIS) modules built by FiscalModulCreator, against the stand-in.
/// </summary>
public class SpainCroatiaTests : IClassFixture<SpainCroatiaStandIn>, IDisposable
{
    /// <summary>
    /// Valid OIB used as the Croatian company tax number; the VAT number adds the HR prefix to it.
    /// </summary>
    private const string Oib = "19147587778";
    private static int _dni = Random.Shared.Next(10000000, 90000000);
    private readonly TestClients _clients;

    public SpainCroatiaTests(SpainCroatiaStandIn standIn) => _clients = new TestClients(standIn.Proxy);

    /// <summary>
    /// Releases the per-test TestClients that xUnit disposes after each test.
    /// </summary>
    public void Dispose() => _clients.Dispose();

    /// <summary>
    /// Croatian module with the default configuration and tenant "test"; a new module is created on
    /// every call, with the same OIB.
    /// </summary>
    private TrustedFiscalModule NewCroatia() => _clients.Create(TestClients.Client(FiscalCountry.Croatia, new ClientConfigurationCroatia(), "EUR", Oib, "HR" + Oib), "test");

    /// <summary>
    /// A Spanish client with a NIF of its own (a DNI with its check letter): the authority chains the records per NIF.
    /// </summary>
    private TrustedFiscalModule NewSpain(string region, ClientConfigurationSpain configuration)
    {
        // Interlocked keeps two concurrent callers from taking the same number.
        var number = Interlocked.Increment(ref _dni);
        // The check letter is the string's character at number mod 23; e.g. 12345678 % 23 = 14,
        // and index 14 is 'Z', giving "12345678Z".
        var nif = number + "TRWAGMYFPDXBNJZSQVHLCKE"[number % 23].ToString();
        // The NIF serves as both the company tax number and the VAT number.
        var client = TestClients.Client(FiscalCountry.Spain, configuration, "EUR", nif, nif);
        // The region picks the Spanish system setup together with FiscalAuthoritySystem; TicketBAI
        // below uses Gipuzkoa, VERI*FACTU uses Madrid.
        client.FiscalRegion = region;
        return _clients.Create(client, "Default");
    }

    /// <summary>
    /// Each call gives a VERI*FACTU module with its own new NIF, so no two tests share a record
    /// chain.
    /// </summary>
    private TrustedFiscalModule NewVerifactu() => NewSpain("Madrid", new ClientConfigurationSpain { FiscalAuthoritySystem = FiscalAuthoritySystemSpain.Verifactu });

    [Fact]
    public void Croatia_receipt_gets_the_JIR_of_the_CIS_with_its_protective_mark()
    {
        var module = NewCroatia();
        Assert.IsType<TrustedFiscalModuleCroatia>(module.ModulImplementation);

        // The protective mark, the JIR and the QR code all come back in the store response.
        var receipt = _clients.Receipt(module, 12.50m, 1, 25);
        var response = TestClients.Store(module, receipt);

        // The JIR from the CIS is a GUID, and it is returned as the signature.
        Assert.True(Guid.TryParse(response.Signature, out _), response.Signature);
        Assert.Matches("^[0-9a-f]{32}$", response.ProtectiveMark());
        // izn is the amount in cents (12.50 becomes 1250), and datv is the book date formatted
        // down to the minute.
        Assert.Equal($"https://porezna.gov.hr/rn?jir={response.Signature}&datv={receipt.BookDate:yyyyMMdd_HHmm}&izn=1250", response.QrCode);
    }

    [Fact]
    public void Croatia_CIS_refusing_a_second_invoice_under_the_same_number_fails_the_store()
    {
        var module = NewCroatia();
        // First receipt under number 9007 is accepted; the second call below reuses the number
        // with a different amount.
        TestClients.Store(module, _clients.Receipt(module, 12.50m, 1, 25, "9007"));

        // A CIS refusal surfaces as an InvalidOperationException thrown by Store, not as an error
        // field on the response.
        var refused = Assert.Throws<InvalidOperationException>(() => TestClients.Store(module, _clients.Receipt(module, 20m, 1, 25, "9007")));
        Assert.StartsWith("Error getting JIR from authorities", refused.Message);
    }

    [Fact]
    public void Croatia_CIS_unreachable_fails_the_store()
    {
        var module = NewCroatia();
        // The routing stays unreachable only inside this block, so other tests are not affected.
        using (HostRouting.Unreachable("cistest.apis-it.hr"))
        {
            // For Croatia the WCF CommunicationException passes through Store unwrapped.
            var e = Assert.Throws<System.ServiceModel.CommunicationException>(() => TestClients.Store(module, _clients.Receipt(module, 12.50m, 1, 25)));
            Assert.Contains("Connection refused", e.Message);
        }
    }

    [Fact]
    public void Croatia_business_partner_with_a_wrong_OIB_check_digit_is_refused()
    {
        var module = NewCroatia();
        var invoice = _clients.Receipt(module, 12.50m, 1, 25);
        // The tax number differs from Oib only in its last (check) digit, so the OIB check-digit
        // validation must fail.
        invoice.Partner = new Partner { Caption = "Customer", IsBusiness = true, TaxNumber = "19147587779" };

        // Validation runs without storing; it is enough that any error text names the OIB check.
        Assert.Contains(module.ValidateDocument(invoice), e => e.ToString().Contains("Oib CRC"));
    }

    [Fact]
    public void Spain_Verifactu_receipts_are_chained_registered_and_found_by_the_query()
    {
        var module = NewVerifactu();
        var spain = Assert.IsType<TrustedFiscalModuleSpain>(module.ModulImplementation);

        // Two receipts stored in sequence under the same NIF, so the second record chains to the
        // first.
        var receipt = _clients.Receipt(module, 12.10m, 1, 21);
        var first = TestClients.Store(module, receipt);
        var second = _clients.Receipt(module, 5m, 2, 10);
        TestClients.Store(module, second);

        var nif = module.FiscalClient.CompanyTaxNumber;
        // The signature holds the NIF and today's date, not an identifier per receipt.
        Assert.Equal($"VERIFACTU-{nif}-{DateTime.Now:ddMMyy}", first.Signature);
        // The QR uses the series prefix A- before the document number, the date as dd-MM-yyyy and
        // the amount with a point, as 12.10.
        Assert.Equal($"https://prewww2.aeat.es/wlpl/TIKE-CONT/ValidarQR?nif={nif}&numserie=A-{receipt.DocumentNumber}&fecha={DateTime.Now:dd-MM-yyyy}&importe=12.10", first.QrCode);
        // An empty queue shows that both records reached the authority on their first send.
        Assert.Empty(spain.GetQueuedDocumentIdentifiers());
        // The query covers today's issue dates in the current month and year, so it returns
        // exactly the records of this test's fresh NIF.
        var found = spain.SearchVerifactuReceipts(new VerifactuSearchViewModel { FiscalPeriod = "Item" + DateTime.Now.ToString("MM"), FiscalYear = DateTime.Now.ToString("yyyy"), IssueDateStart = DateTime.Today, IssueDateEnd = DateTime.Today });
        var records = found.RespuestaConsultaFactuSistemaFacturacion.RegistroRespuestaConsultaFactuSistemaFacturacion;
        // The authority must list both records in storing order, each with the same fingerprint
        // the module sent.
        Assert.Equal(new[] { receipt, second }.Select(r => ("A-" + r.DocumentNumber, SentFingerprint(spain, r.DocumentNumber))),
            records.Select(r => (r.IDFactura.NumSerieFactura, r.Huella)));
    }

    /// <summary>
    /// The record's own fingerprint (its last Huella) as sent for the document; its stored answer is the authority's
    /// acceptance with the CSV.
    /// </summary>
    private static string SentFingerprint(TrustedFiscalModuleSpain spain, string documentNumber)
    {
        // GetFilesSentToAuthority writes the request and response for the document into this
        // stream as a zip archive.
        using var zip = new MemoryStream();
        // Exactly two files are expected: response.xml and the request sent.
        Assert.Equal(2, spain.GetFilesSentToAuthority(zip, documentNumber));
        using var archive = new System.IO.Compression.ZipArchive(zip);
        string Read(System.IO.Compression.ZipArchiveEntry entry) => new StreamReader(entry.Open()).ReadToEnd();
        var answer = Read(archive.GetEntry("response.xml"));
        // The CSV is a hexadecimal code, and EstadoRegistro Correcto marks the record as accepted.
        Assert.Matches("<CSV[^>]*>[0-9A-F]+</CSV>", answer);
        Assert.Contains("<EstadoRegistro>Correcto</EstadoRegistro>", answer);
        // The pattern allows an optional namespace prefix; group 2 is the text value, and taking
        // the last match skips any earlier Huella element in the request.
        return System.Text.RegularExpressions.Regex.Matches(Read(archive.Entries.Single(e => e.Name != "response.xml")), "<(\\w+:)?Huella>([^<]+)<").Last().Groups[2].Value;
    }

    [Fact]
    public void Spain_Verifactu_records_built_in_one_batch_chain_to_each_other()
    {
        var module = NewVerifactu();
        var first = _clients.Receipt(module, 12.10m, 1, 21);
        // Both documents go into one batch built directly, without sending; the null argument and
        // the discarded out value are not needed here.
        var batch = VerifactuReceipt.FromDocument(new[] { first, _clients.Receipt(module, 5m, 2, 10) }, module.FiscalClient, null, out _);

        // Each registration item is cast to the registration (alta) type; a different item type
        // would make the cast throw.
        var records = batch.RegistroFactura.Select(r => (global::Verifactu.RegistroFacturacionAltaType)r.Item).ToArray();
        // The second record's chaining must point to a previous invoice, not mark a first record.
        var previous = Assert.IsType<global::Verifactu.EncadenamientoFacturaAnteriorType>(records[1].Encadenamiento.Item);
        // The link carries the first record's series number and its Huella, which ties the two
        // records into a chain.
        Assert.Equal(("A-" + first.DocumentNumber, records[0].Huella), (previous.NumSerieFactura, previous.Huella));
    }

    [Fact]
    public void Spain_Verifactu_receipt_stored_under_a_danish_culture_is_accepted()
    {
        var module = NewVerifactu();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // da-DK formats decimals with a comma; the store must still produce amounts and dates the
        // authority accepts.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("da-DK");
        try
        {
            // The test passes if Store does not throw under this culture.
            TestClients.Store(module, _clients.Receipt(module, 12.10m, 1, 21));
        }
        finally
        {
            // Restoring the culture in finally keeps later tests on this thread on the original
            // culture even when Store throws.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Spain_Verifactu_refusing_a_duplicate_record_fails_the_store()
    {
        var module = NewVerifactu();
        // Number "1" is stored once, and the second store below sends the same record again.
        TestClients.Store(module, _clients.Receipt(module, 12.10m, 1, 21, "1"));

        // The duplicate is refused as a DataException whose message starts with the authority's
        // error code.
        var refused = Assert.Throws<System.Data.DataException>(() => TestClients.Store(module, _clients.Receipt(module, 12.10m, 1, 21, "1")));
        Assert.StartsWith("3000:", refused.Message);
    }

    [Fact]
    public void Spain_Verifactu_unreachable_keeps_the_record_queued_until_the_next_receipt_reaches_it()
    {
        var module = NewVerifactu();
        var spain = (TrustedFiscalModuleSpain)module.ModulImplementation;
        // Only the registration host is blocked; this makes the send fail while the module still
        // answers.
        using (HostRouting.Unreachable("prewww1.aeat.es"))
        {
            // The store succeeds offline: it returns the usual signature and reports the
            // connection error in ErrorDescription instead of throwing.
            var offline = TestClients.Store(module, _clients.Receipt(module, 12.10m, 1, 21));
            Assert.Equal($"VERIFACTU-{module.FiscalClient.CompanyTaxNumber}-{DateTime.Now:ddMMyy}", offline.Signature);
            Assert.Contains("Connection refused", offline.ErrorDescription);
            // The refused record stays queued for a later send.
            Assert.Single(spain.GetQueuedDocumentIdentifiers());
        }

        // Once routing is back, storing the next receipt also sends the queued record, which
        // empties the queue.
        TestClients.Store(module, _clients.Receipt(module, 5m, 2, 10));
        Assert.Empty(spain.GetQueuedDocumentIdentifiers());
    }

    [Fact]
    public void Spain_Verifactu_bill_without_number_series_is_refused()
    {
        var module = NewVerifactu();
        var bill = _clients.Receipt(module, 12.10m, 1, 21);
        // Fiscal bills need a number series under VERI*FACTU, while receipts do not.
        bill.DocumentType = DocumentType.BillFiscal;
        bill.DocumentNumberSeries = null;

        Assert.Contains(module.ValidateDocument(bill), e => e.ToString().Contains("DocumentNumberSeries"));
    }

    [Fact]
    public void Spain_TicketBai_receipt_gets_its_TBAI_identifier()
    {
        // TicketBAI in Gipuzkoa needs a developer licence and the software company's NIF in its
        // configuration.
        var module = NewSpain("Gipuzkoa", new ClientConfigurationSpain { FiscalAuthoritySystem = FiscalAuthoritySystemSpain.TicketBai, TicketBaiDevLicense = "TBAIGI00000000", SoftwareCompanyNifCode = "B12345674" });

        var receipt = _clients.Receipt(module, 12.10m, 1, 21);
        var response = TestClients.Store(module, receipt);

        // The TBAI identifier has nine characters from the NIF, today's date as ddMMyy, a
        // 13-character part and a three-digit check.
        Assert.Matches($"^TBAI-[A-Z0-9]{{9}}-{DateTime.Now:ddMMyy}-.{{13}}-[0-9]{{3}}$", response.Signature);
        // Only the prefix up to cr= is compared, so the trailing check value is not pinned; the
        // identifier is URL-encoded in the link.
        Assert.StartsWith($"https://tbai.prep.gipuzkoa.eus/qr/?id={System.Net.WebUtility.UrlEncode(response.Signature)}&s=A&nf={receipt.DocumentNumber}&i=12.10&cr=", response.QrCode);
        // An empty queue shows the TicketBAI record was accepted on its first send.
        Assert.Empty(((TrustedFiscalModuleSpain)module.ModulImplementation).GetQueuedDocumentIdentifiers());
    }
}
