/*
 * Exercises one fiscal client's module directly, without HTTP. Each test instance gets a fresh
 * client from ServiceHost.NewClient and a TrustedFiscalModule built for it by TestClients, which
 * is disposed after the test. The tests cover licence refusal, cash closing, archive lookup,
 * end-of-day documents, parameter fallback, sub-item tax arithmetic, receipt-id counters and the
 * local storage path. The last test uses GatedRecord and GatedTrail to hold one push inside
 * DataStorage while a newer record is pushed. This lets the trail's ordering check be seen across
 * two threads.
 */
using System.Data;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The core's licence check for a client without fiscalisation, as the service joins it: configuration provider,
/// FiscalModuleManagement, FiscalModulCreator, TrustedFiscalModule.
/// </summary>
public class CoreTests : IDisposable
{
    /// <summary>
    /// Owns the folder and modules made for this test, and Dispose releases them. The counter-file
    /// test builds its path under its Folder.
    /// </summary>
    private readonly TestClients _clients = new();
    private readonly FiscalClient _client = ServiceHost.NewClient();
    private readonly TrustedFiscalModule _module;

    /// <summary>
    /// xUnit builds a new instance per test, so every test starts with a new module for a client
    /// that no other test shares.
    /// </summary>
    public CoreTests() => _module = _clients.Create(_client);

    public void Dispose() => _clients.Dispose();

    [Fact]
    public void AuditLogDocumentIsRefusedWithoutLicence()
    {
        var auditDocument = ServiceHost.NewReceipt(_client.UniqueClientId);
        // Apart from the type this is a normal receipt, so the LicenseException is tied to the
        // audit-log type on a client without that licence.
        auditDocument.DocumentType = DocumentType.AuditLog;
        Assert.Throws<LicenseException>(() => _module.StoreDocument(auditDocument));
    }

    [Fact]
    public void ClosingIsRefusedWhenLessCashIsCountedThanExpected()
    {
        // One stored receipt gives the register an expected cash amount to compare the count
        // against.
        _module.StoreDocument(ServiceHost.NewReceipt(_client.UniqueClientId));
        var counted = new List<Payment> { new Payment { Amount = 3m, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" } };

        // The check returns one difference entry of 0.5 for the 3 counted. Closing with the same
        // counts and the flag set to true must then fail with DataException instead of closing.
        Assert.Equal(0.5m, Assert.Single(_module.ClosingCashPointCheck(counted)).Amount);
        Assert.Throws<DataException>(() => _module.ClosingCashPointClose(_clients.User, counted, true));
    }

    [Fact]
    public void ArchivedDocumentIsFoundByItsOwnId()
    {
        // R-1 is a prefix of R-10, and R-10 is stored first, so a lookup that matched by prefix or
        // took the first hit would return the wrong document.
        var longerId = ServiceHost.NewReceipt(_client.UniqueClientId);
        longerId.DocumentId = "R-10";
        var shorterId = ServiceHost.NewReceipt(_client.UniqueClientId);
        shorterId.DocumentId = "R-1";
        _module.StoreDocument(longerId);
        _module.StoreDocument(shorterId);
        // The lookup follows the closing, so it covers documents of a closed period.
        _module.ClosingCashPointClose(_clients.User);

        // Comparing GUIDs tells the two receipts apart even where their ids look alike.
        Assert.Equal(shorterId.DocumentGuid, _module.FiscalStorageProvider.DocumentStorageProvider.GetDocument("R-1", 1).DocumentGuid);
    }

    [Fact]
    public void EndOfDayDocumentTakesAFreeItemWithSubItems()
    {
        var receipt = ServiceHost.NewReceipt(_client.UniqueClientId);
        var menu = (DocumentPositionItem)receipt.Positions[0];
        // The item is free: all four values are zero while its sub-item carries a 20% rate. The
        // payment is zeroed as well so the totals still agree.
        menu.GrossValue = menu.BaseGrossValue = menu.NetValue = menu.BaseNetValue = 0;
        menu.SubItems = new List<DocumentPositionSubItem>
        {
            new DocumentPositionSubItem { ItemId = "4712", ItemCaption = "Side", Quantity = 1, QuantityUnit = new QuantityUnit("pcs"), VatIdentification = 1, VatPercent = 20,
                BusinessTransactionType = BusinessTransactionType.Revenue }
        };
        receipt.Payments[0].Amount = 0;
        _module.StoreDocument(receipt);

        // Building the end-of-day document must not fail on the zero-valued item that has
        // sub-items.
        Assert.NotNull(_module.GetEndOfDayDocument(_module.FiscalClient));
    }

    [Fact]
    public void ParameterSetForTheCompanyIsFoundWhenTheTerminalHasNone()
    {
        // The terminal list is empty rather than null, so the lookup has to reach the company
        // list; a result of "no" would show that the default was used.
        var client = new FiscalClient { CompanyParameter = new() { new ConfigurationParameter("printLogo", "yes", false) }, TerminalParameter = new() };
        Assert.Equal("yes", client.GetParameter("printLogo", "no"));
    }

    [Fact]
    public void SubItemTaxesOfTwoRatesAddUpToTheDiscountedGross()
    {
        var parent = new DocumentPositionItem { GrossValue = 90m, BaseGrossValue = 100m };
        // The expected values follow from the parent's 90 of 100. Gross is 50 × 0.9 = 45. With 20%
        // and 5% together, net is 45 / 1.25 = 36. The taxes are 36 × 0.2 = 7.2 and 36 × 0.05 =
        // 1.8, which add back to 45.
        var (gross, net, tax, tax2) = new DocumentPositionSubItem { GrossValue = 50m, VatPercent = 20m, VatPercent2 = 5m }.CalculateDiscountedValues(parent);
        Assert.Equal((45m, 36m, 7.2m, 1.8m), (gross, net, tax, tax2!.Value));
    }

    [Fact]
    public void SubItemTaxPositionsOfAnItemWithoutBaseGrossAreComputed()
    {
        var item = new DocumentPositionItem { VatIdentification = 1, VatPercent = 20m, GrossValue = 12m, BaseGrossValue = 0m,
            SubItems = new() { new DocumentPositionSubItem { VatIdentification = 1, VatPercent = 20m, GrossValue = 12m } } };
        // A base gross of zero is the edge case here. The single tax position must still carry the
        // full 12 gross and 2 VAT, since 12 − 12 / 1.2 = 2.
        var tax = new[] { item }.GetTaxPositions(true, AutomaticVatCalculation.NoCalculation, false).Single();
        Assert.Equal((12m, 2m), (tax.GrossAmount, tax.VatAmount));
    }

    [Fact]
    public void ReceiptIdIsNotHandedOutWhenItsCounterCannotBeWritten()
    {
        var counterFile = Path.Combine(_clients.Folder, _client.UniqueClientId.ToString(), "Receipt.id");
        // FileShare.None keeps the counter file exclusively open until the test ends, so the
        // provider cannot write the next id. It must answer null rather than hand out an id it did
        // not record.
        using var locked = new FileStream(counterFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

        Assert.Null(_module.FiscalStorageProvider.UniqueReceiptIdProvider.GetNextUniqueReceiptIdFromLastId("AB", 5, out _));
    }

    [Fact]
    public void LocalStorageWithoutABasePathUsesTheStandardLocalStore()
    {
        var clientId = Guid.NewGuid();
        // No base path is passed below, so the client's folder lands in the standard local store
        // outside the TestClients folder. The finally block removes it.
        var clientFolder = Path.Combine(TrustedFiscalModule.GetStaticStandardLocalStorePath(), clientId.ToString());
        try
        {
            _ = new NorleZo.Fiscalisation.Storage.LocalFiscalDataStorageProvider(Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance, clientId,
                new NorleZo.Fiscalisation.Implementation.Monitoring.LocalMonitoringClient(_clients.CloudService));
            // The documents subfolder shows that the constructor laid out the storage itself.
            Assert.True(Directory.Exists(Path.Combine(clientFolder, "documents")));
        }
        finally
        {
            if (Directory.Exists(clientFolder)) Directory.Delete(clientFolder, true);
        }
    }

    [Fact]
    public void OlderRecordPushedAlongsideANewerOneIsRefusedInsteadOfAppendedAfterIt()
    {
        var trail = new GatedTrail();
        var older = new GatedRecord { RecordDateTime = new DateTime(2024, 3, 5, 10, 0, 0), Gated = true };
        // The older record's push runs on another thread and stops inside its second GetData call.
        var pushOlder = Task.Run(() => trail.Push(older));
        // Waiting on Reached makes sure the older push is mid-write before the newer one starts.
        older.Reached.Wait();

        // The newer record, one hour later, is pushed to completion while the older one is held.
        trail.Push(new GatedRecord { RecordDateTime = new DateTime(2024, 3, 5, 11, 0, 0) });
        // Releasing lets the older push finish. It must then throw ValidationException rather than
        // be appended after the newer record, and GetResult rethrows that exception unwrapped.
        older.Release.Set();

        Assert.Throws<System.ComponentModel.DataAnnotations.ValidationException>(() => pushOlder.GetAwaiter().GetResult());
    }
}

/// <summary>A record whose push, when gated, waits while its data text is written until released.</summary>
public class GatedRecord : NorleZo.Fiscalisation.Storage.StorageRecord
{
    /// <summary>
    /// Counts GetData calls. Only the second call of a gated record blocks, so the first read
    /// passes through.
    /// </summary>
    private int _reads;

    public bool Gated { get; init; }
    public ManualResetEventSlim Reached { get; } = new();
    public ManualResetEventSlim Release { get; } = new();

    protected override string GetData()
    {
        // Reached tells the test that the push is inside the write. Release.Wait blocks this
        // thread until the test lets it go.
        if (Gated && ++_reads == 2)
        {
            Reached.Set();
            Release.Wait();
        }

        return "data";
    }

    /// <summary>
    /// The data written is never read back here, so nothing is kept.
    /// </summary>
    protected override void SetData(string data)
    {
    }
}

/// <summary>
/// Runs DataStorage over an in-memory stream, so pushes touch no files.
/// </summary>
public class GatedTrail : NorleZo.Fiscalisation.Storage.DataStorage<GatedRecord>
{
    public GatedTrail() : base(new NorleZo.Fiscalisation.Storage.MemoryStreamProvider(), Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance)
    {
    }

    /// <summary>
    /// All three flags are false, and the records here set no algorithm or signature.
    /// </summary>
    public override bool AlgorithmMandatory => false;
    public override bool SignatureMandatory => false;
    public override bool UrlEncode => false;
}
