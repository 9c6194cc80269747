/*
 * Tests two pieces of Norway's fiscal stack against real files. The first test writes grand-total
 * identifiers with one file-based storage, then reads them back through a second storage opened on
 * the same folder. The second test builds a Norwegian client and stores two signed receipts. It
 * then closes the cash point and exports SAF-T twice: once as a list of files checked by the
 * schema validator, and once into a stream. ReadExport turns that stream into a single XML
 * document whatever its packaging, so the receipt signatures can be found among the cash
 * transactions.
 */
using System.IO.Compression;
using System.Xml.Linq;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.Fiscalisation.Implementation.Norway.Saft;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// Norway's SAF-T Cash Register export (built by FiscalModulCreator, signing certificate in the client's store),
/// validated against the embedded schema.
/// </summary>
public class NorwaySaftTests : IDisposable
{
    /// <summary>
    /// XML namespace of the exported audit files, needed by every XName lookup below.
    /// </summary>
    private const string Saft = "urn:StandardAuditFile-Taxation-CashRegister:NO";
    private readonly TestClients _clients = new();
    /// <summary>
    /// The same user is set on each receipt and passed to the cash point closing.
    /// </summary>
    private readonly User _user = new("1", "Cashier", "Kari", "Nordmann", DateTimeOffset.Now.AddYears(-1));

    public void Dispose() => _clients.Dispose();

    [Fact]
    public void Grand_total_identifier_named_identifiers_keeps_the_identifier_list()
    {
        // Fresh temporary folder, so only the two identifiers created here can be listed on
        // reopening.
        var folder = Directory.CreateTempSubdirectory().FullName;
        var logger = Microsoft.Extensions.Logging.Abstractions.NullLogger<NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.GrandTotalStorageBase>.Instance;
        var storage = new NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.FileGrandTotalStorage(folder, logger);
        storage.CreateIdentifier("R1", new(false));
        storage.CreateIdentifier("identifiers", new(false));

        // A second instance on the same folder proves the identifiers were persisted, not just
        // held in memory.
        var reopened = new NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.FileGrandTotalStorage(folder, logger);
        // Sorted ordinally because the storage's listing order is not part of the check; "R1"
        // sorts first since 'R' (0x52) is below 'i' (0x69).
        Assert.Equal(new[] { "R1", "identifiers" }, reopened.GetStoredIdentifiers().OrderBy(i => i, StringComparer.Ordinal));
        // A newly created identifier has a grand total of zero, even when its name is
        // "identifiers".
        Assert.Equal(0m, reopened.GetIdentifierGrandTotal("identifiers"));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void SAFT_export_holds_the_signed_receipts_and_passes_the_schema()
    {
        var address = new Address { Street = "Karl Johans gate", StreetNumber = "1", PostalCode = "0154", City = "Oslo", CountryCode = "NOR" };
        // Norwegian client with NOK currency and a VAT number; business and organization numbers
        // are appended to its identifications below.
        var client = TestClients.Client(FiscalCountry.Norway, new ClientConfigurationNorway(), "NOK", null, "NO987654321MVA");
        client.CompanyIdentification = client.CompanyIdentification
            .Append(new CompanyIdentification { Type = CompanyIdentification.IdentificationType.BusinessIdenticationNumber, Identification = "987654321" })
            .Append(new CompanyIdentification { Type = CompanyIdentification.IdentificationType.OrganizationIdentificationNumber, Identification = "987654321" }).ToArray();
        client.CompanyAddress = address;
        client.StoreAddress = address;
        client.PlatformType = PlatformType.DotNET;
        client.FiscalYearStartMonth = 1;
        client.CashRegister.Brand = "Till";
        client.CashRegister.Modelname = "T1";
        client.CashRegister.SerialNumber = "SN1";
        client.CashRegister.Software.SoftwareCompany = "Test Software";
        var module = _clients.Create(client, "Default");
        // The client's country must have produced the Norway implementation, which the casts
        // further down rely on.
        Assert.IsType<TrustedFiscalModuleNorway>(module.ModulImplementation);

        // Each tuple's three values go to TestClients.Receipt as they stand; the signatures are
        // kept in the order the receipts were stored.
        var signatures = new[] { (125m, 1, 25m), (115m, 2, 15m) }.Select(r =>
        {
            var receipt = _clients.Receipt(module, r.Item1, r.Item2, r.Item3);
            receipt.User = _user;
            return TestClients.Store(module, receipt).Signature;
        }).ToList();
        module.ClosingCashPointClose(_user);

        var norway = (TrustedFiscalModuleNorway)module.ModulImplementation;
        // The window from yesterday to tomorrow contains today's receipts whatever the time of
        // day.
        var files = norway.ExportSaft("1", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
        Assert.NotEmpty(files);
        // Every exported file must produce an empty list of schema validation errors.
        Assert.All(files, f => Assert.Empty(NorwaySaftValidator.Validate(f)));

        using var stream = new MemoryStream();
        norway.ExportSaft(stream, "1", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
        stream.Position = 0;
        var xml = ReadExport(stream);
        var transactions = xml.Descendants(XName.Get("cashtransaction", Saft)).ToList();
        // Filtering by signatures.Contains drops transactions that are not these receipts; the
        // equality then requires both signatures, each once, in storing order.
        Assert.Equal(signatures, transactions.Select(t => t.Element(XName.Get("signature", Saft))?.Value).Where(signatures.Contains));
    }

    /// <summary>
    /// The export is one XML file, or a zip of them: their audit files' cash transactions in one document.
    /// </summary>
    private static XDocument ReadExport(Stream stream)
    {
        // A zip archive starts with the bytes "PK", so a leading 'P' selects the archive branch;
        // anything else is parsed as plain XML.
        if (stream.ReadByte() != 'P')
        {
            // Rewind, because ReadByte consumed the first byte, which the XML parser needs.
            stream.Position = 0;
            return XDocument.Load(stream);
        }

        stream.Position = 0;
        // leaveOpen is true, so the caller's using statement still owns and disposes the stream.
        using var zip = new ZipArchive(stream, ZipArchiveMode.Read, true);
        // The added root has no namespace; Descendants searches below it, so cash transactions
        // from every entry are found together.
        var all = new XDocument(new XElement("export"));
        // Only entries ending in .xml are merged, matched without regard to case; other entries
        // are ignored.
        foreach (var entry in zip.Entries.Where(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
        {
            using var content = entry.Open();
            all.Root!.Add(XDocument.Load(content).Root);
        }

        return all;
    }
}
