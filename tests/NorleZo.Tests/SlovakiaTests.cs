/*
 * Runs the Slovak fiscal module against EKasaStandIn and a WORM card provided by the
 * SwissbitWormCard fixture. Each test builds a new Slovak client through TestClients with a random
 * DKP code. It stores receipts and checks the fields eKasa sends back, the OKP derived from the
 * signature, the QR code, and the requests and answers kept on the card. HostRouting.Unreachable
 * cuts off the eKasa host for one block, which forces the offline path. Okp recomputes the
 * expected code from a receipt's signature.
 */
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Slovakia;
using NorleZo.Fiscalisation.Model;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The eKasa stand-in (part of stubs/AuthoritiesSpainCroatia) in the test process, eKasa's test host routed to it.
/// </summary>
public sealed class EKasaStandIn : AuthorityStandIn
{
    /// <summary>
    /// The base class gets the project name and the eKasa host it answers for.
    /// </summary>
    public EKasaStandIn() : base("AuthoritiesSpainCroatia", "iekasa.financnasprava.sk")
    {
    }
}

/// <summary>
/// A Swissbit WORM card of the library stand-in (stubs/SwissbitWorm, loaded by WormApiNative from
/// ExternalLibraries/SwissBit/Worm/Linux/Linux64 next to the tests): the code takes the first fixed drive whose root
/// holds WORMCOMM.DAT and WORMINFO.DAT, so when there is none a new card is made at the root of the file system for the
/// test run and removed again at the end.
/// </summary>
public sealed class SwissbitWormCard : IDisposable
{
    /// <summary>
    /// The lookup checks for the first two names; Dispose removes any of the four that exist.
    /// </summary>
    private static readonly string[] Files = { "WORMCOMM.DAT", "WORMINFO.DAT", "WORMSTO.DAT", "WORMKEY.DAT" };
    private readonly string _madeAt;

    public SwissbitWormCard()
    {
        // Qualifying drives are fixed, removable or of unknown type, and only if both marker files
        // sit at their root.
        var found = DriveInfo.GetDrives().Any(d => d.DriveType is DriveType.Fixed or DriveType.Removable or DriveType.Unknown
                                                   && Files.Take(2).All(f => File.Exists(Path.Combine(d.RootDirectory.FullName, f))));
        if (!found)
        {
            // The root of the temp path (for example "/" on Linux), where two empty marker files
            // are written.
            _madeAt = Path.GetPathRoot(Path.GetTempPath());
            Files.Take(2).ToList().ForEach(f => File.WriteAllBytes(Path.Combine(_madeAt, f), Array.Empty<byte>()));
        }
    }

    public void Dispose()
    {
        // _madeAt stays null when a card was already present, and then nothing is deleted.
        if (_madeAt != null)
        {
            Files.Select(f => Path.Combine(_madeAt, f)).Where(File.Exists).ToList().ForEach(File.Delete);
        }
    }
}

/// <summary>
/// Slovakia (eKasa + Swissbit WORM storage) built by FiscalModulCreator, against the stand-ins.
/// </summary>
public class SlovakiaTests : IClassFixture<EKasaStandIn>, IClassFixture<SwissbitWormCard>, IDisposable
{
    private const string EKasaHost = "iekasa.financnasprava.sk";
    private readonly TestClients _clients;

    public SlovakiaTests(EKasaStandIn standIn, SwissbitWormCard card) => _clients = new TestClients(standIn.Proxy);

    public void Dispose() => _clients.Dispose();

    private TrustedFiscalModule NewSlovakia()
    {
        var client = TestClients.Client(FiscalCountry.Slovakia, new ClientConfigurationSlovakia(), "EUR", "2020202020", "SK2020202020");
        // A fixed 5-digit prefix, 6 random digits and a fixed 5-digit suffix, 16 digits in all, so
        // every module in the run gets its own code.
        client.TerminalParameter.Add(new ConfigurationParameter(SlovakiaConstants.DkpCodeParameterName, "91820" + Random.Shared.Next(100000, 999999) + "00001", false));
        client.StoreAddress = new Address { Street = "Hlavná", StreetNumber = "1", PostalCode = "81101", City = "Bratislava", CountryCode = "SVK" };
        return _clients.Create(client, "Default");
    }

    private static string Okp(string pkp)
    {
        // SHA-1 of the signature's decoded bytes is 20 bytes, which is 40 lowercase hex
        // characters.
        var hex = Convert.ToHexStringLower(SHA1.HashData(Convert.FromBase64String(pkp)));
        // The 40 characters are split into five groups of 8 joined by dashes, for example
        // "aaaaaaaa-bbbbbbbb-cccccccc-dddddddd-eeeeeeee".
        return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
    }

    [Fact]
    public void Receipt_is_registered_at_eKasa_with_its_OKP_and_gets_the_receipt_id_eKasa_assigns()
    {
        var module = NewSlovakia();
        Assert.IsType<TrustedFiscalModuleSlovakia>(module.ModulImplementation);

        var first = TestClients.Store(module, _clients.Receipt(module, 12.30m, 1, 23));
        var second = TestClients.Store(module, _clients.Receipt(module, 5m, 3, 5));

        // Fiscal numbers start at 1 for each new module and count up per receipt.
        Assert.Equal("1", first.FiscalDocumentNumber);
        Assert.Equal("2", second.FiscalDocumentNumber);
        Assert.Equal(Okp(first.Signature), first.AdditionalFields["Okp"]);
        Assert.Equal(Okp(first.Signature), first.PrintingFields["OKP"]);
        // eKasa's receipt id is 32 uppercase hex characters, and the online QR code is "O-"
        // followed by that id.
        Assert.Matches("^[0-9A-F]{32}$", first.AssignedFiscalUniqueId);
        Assert.Equal("O-" + first.AssignedFiscalUniqueId, first.QrCode);
        Assert.NotEqual(first.AssignedFiscalUniqueId, second.AssignedFiscalUniqueId);
        // Only a receipt issued offline carries this printing field.
        Assert.False(first.PrintingFields.ContainsKey("Np_OfflineFromAuthorities"));

        // the cash register's location, as the module registers it when initialized
        var slovakia = (TrustedFiscalModuleSlovakia)module.ModulImplementation;
        var (location, locationError) = slovakia.RegisterLocation();
        Assert.Null(locationError);
        Assert.False(location.HasError);
        // The location registration must succeed and return a response UUID in GUID form.
        Assert.True(Guid.TryParse(location.ResponseUuid, out _));

        // management/slovakia/{clientId}/eKasa: the requests sent and eKasa's answers
        using var sent = new MemoryStream();
        // With null for both range arguments the call writes the archive and returns a count of 2.
        Assert.Equal(2, slovakia.GetFilesSentToAuthority(sent, null, null));
        using (var zip = new ZipArchive(new MemoryStream(sent.ToArray())))
        {
            var answers = zip.Entries.Where(e => e.Name.EndsWith("_response.xml")).Select(e => new StreamReader(e.Open()).ReadToEnd()).ToList();
            Assert.Contains(answers, a => a.Contains(first.AssignedFiscalUniqueId));
        }

        // management/slovakia/{clientId}/export: the WORM card holds the signed requests and the answers
        using var export = new MemoryStream();
        Assert.True(slovakia.ExportWormData(export));
        using (var zip = new ZipArchive(new MemoryStream(export.ToArray())))
        {
            // All entries under "Odoslané/" are joined so that one search covers every stored
            // request and answer.
            var stored = string.Concat(zip.Entries.Where(e => e.FullName.StartsWith("Odoslané/")).Select(e => new StreamReader(e.Open()).ReadToEnd()));
            Assert.Contains(first.Signature, stored);
            Assert.Contains(first.AssignedFiscalUniqueId, stored);
            // GPS.xml holds the registered location, identified by its response UUID.
            Assert.Contains(location.ResponseUuid, new StreamReader(zip.GetEntry("GPS.xml")!.Open()).ReadToEnd());
        }
    }

    [Fact]
    public void Receipt_while_eKasa_is_unreachable_is_issued_offline_with_its_OKP_in_the_QR_code()
    {
        var module = NewSlovakia();
        var receipt = _clients.Receipt(module, 7.50m, 1, 23);

        FiscalResponse response;
        // eKasa cannot be reached only inside this block; afterwards routing returns to normal.
        using (HostRouting.Unreachable(EKasaHost))
        {
            response = TestClients.Store(module, receipt);
        }

        Assert.Equal("OFF-LINE DOKLAD", response.PrintingFields["Np_OfflineFromAuthorities"]);
        Assert.Contains("OFFLINE", response.UserMessage);
        Assert.Equal(Okp(response.Signature), response.AdditionalFields["Okp"]);
        // Offline QR layout: OKP, DKP code, CreateDate as yyMMddHHmmss, the literal 1, and the
        // amount with two decimals, joined by colons.
        Assert.Equal($"{Okp(response.Signature)}:{module.FiscalClient.GetParameter("DkpCode")}:{receipt.CreateDate:yyMMddHHmmss}:1:7.50", response.QrCode);
        Assert.True(string.IsNullOrEmpty(response.AssignedFiscalUniqueId));
    }

    [Fact]
    public void Offline_QR_code_amount_keeps_its_decimal_point_and_two_decimals_under_the_Slovak_culture()
    {
        var module = NewSlovakia();
        var culture = CultureInfo.CurrentCulture;
        // The sk-SK culture uses a decimal comma, so an amount formatted with the current culture
        // would read "7,50" instead of "7.50".
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("sk-SK");
        FiscalResponse response;
        try
        {
            using (HostRouting.Unreachable(EKasaHost))
            {
                response = TestClients.Store(module, _clients.Receipt(module, 7.5m, 1, 23));
            }
        }
        finally
        {
            // The original culture is restored in finally, so later code on this thread is not
            // affected.
            CultureInfo.CurrentCulture = culture;
        }

        Assert.EndsWith(":1:7.50", response.QrCode);
    }

    [Fact]
    public void Receipts_after_an_eKasa_outage_get_their_own_receipt_id_online()
    {
        var module = NewSlovakia();
        using (HostRouting.Unreachable(EKasaHost))
        {
            TestClients.Store(module, _clients.Receipt(module, 7.50m, 1, 23));
        }

        // The two receipts after the outage are sent online, each must get its own id, and neither
        // is marked offline.
        var after = TestClients.Store(module, _clients.Receipt(module, 5m, 1, 23));
        var next = TestClients.Store(module, _clients.Receipt(module, 6m, 1, 23));

        Assert.False(after.PrintingFields.ContainsKey("Np_OfflineFromAuthorities"));
        Assert.False(next.PrintingFields.ContainsKey("Np_OfflineFromAuthorities"));
        Assert.Equal("O-" + after.AssignedFiscalUniqueId, after.QrCode);
        Assert.NotEqual(after.AssignedFiscalUniqueId, next.AssignedFiscalUniqueId);
    }

    [Fact]
    public void Copy_of_a_registered_receipt_keeps_its_number_and_is_not_registered_at_eKasa_again()
    {
        var module = NewSlovakia();
        var receipt = _clients.Receipt(module, 12.30m, 1, 23);
        var original = TestClients.Store(module, receipt);

        // A copy reprint is printed from the stored receipt.
        var copy = module.ReprintDocument(receipt.DocumentGuid, _clients.User, "copy", -1, ReprintType.Copy);

        // The copy is marked "KÓPIA" and keeps the original's fiscal number.
        Assert.Equal("KÓPIA", copy.PrintingFields["Np_Duplicate"]);
        Assert.Equal(original.FiscalDocumentNumber, copy.FiscalDocumentNumber);
        // No "Uuid" field comes back, which shows the copy was not registered at eKasa again.
        Assert.Null(copy.AdditionalFields.GetValueOrDefault("Uuid"));
    }
}
