using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.AuditLog;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The core's receipt flow for a client without fiscalisation, as the service joins it: configuration provider,
/// FiscalModuleManagement, FiscalModulCreator, TrustedFiscalModule.
/// </summary>
public class CoreTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
    private readonly Guid _clientId = Guid.NewGuid();
    private readonly User _user = new User("1", "Cashier", null, null, null);
    private readonly FileConfigurationProvider _provider;
    private readonly TrustedFiscalModule _module;

    public CoreTests()
    {
        var logger = NullLogger.Instance;
        Directory.CreateDirectory(Path.Combine(_folder, "Config"));
        _provider = new FileConfigurationProvider(Path.Combine(_folder, "Config", "fiscalService.config.json"), logger);
        new FiscalModuleManagement(logger, _provider, _folder).CreateClient(new FiscalClient
        {
            UniqueClientId = _clientId,
            LicenseConsumerId = Guid.NewGuid(),
            FiscalCountry = FiscalCountry.NoFiscalisation,
            CompanyName = "Test company",
            CompanyIdentification = new[] { new CompanyIdentification { Type = CompanyIdentification.IdentificationType.VatNumber, Identification = "ATU12345678" } },
            StoreNumber = "1",
            TerminalNumber = "1",
            CashRegister = new CashRegister { CurrencyIsoCode = "EUR" },
            FiscalModulImplementationConfiguration = new ClientConfigurationNoFiscalisation()
        });

        var cloudService = new CloudService(logger, _folder, false);
        var storage = new LocalFiscalDataStorageProvider(logger, _clientId, new LocalMonitoringClient(cloudService), _folder);
        var auditLog = new LocalAuditLogStorageProvider(_clientId, logger, Path.Combine(_folder, _clientId.ToString()));
        _module = new FiscalModulCreator(_provider, logger, cloudService).CreateFiscalModuleForClient(_clientId, storage, auditLog, "", "");
        _module.InitializeClient(_module.GetStartDocument(DateTimeOffset.Now, _user));
    }

    public void Dispose()
    {
        _module.Dispose();
        Directory.Delete(_folder, true);
    }

    private Document NewReceipt(Guid guid) => new Document
    {
        UniqueClientId = _clientId,
        DocumentGuid = guid,
        DocumentType = DocumentType.Receipt,
        DocumentId = "R-" + guid.ToString("N").Substring(0, 8),
        DocumentNumber = "1",
        BookDate = DateTimeOffset.Now,
        CreateDate = DateTimeOffset.Now,
        User = _user,
        Positions = new List<DocumentPositionBase>
        {
            new DocumentPositionItem { PositionNumber = 0, ItemId = "4711", ItemCaption = "Coffee", Quantity = 1, QuantityUnit = new QuantityUnit("pcs"),
                VatIdentification = 0, VatPercent = 0, NetValue = 3.5m, GrossValue = 3.5m, TaxValue = 0, BaseNetValue = 3.5m, BaseGrossValue = 3.5m,
                BusinessTransactionType = BusinessTransactionType.Revenue }
        },
        Payments = new List<DocumentPayment>
        {
            new DocumentPayment { Amount = 3.5m, PaymentType = PaymentType.Cash, Caption = "Cash", CurrencyIsoCode = "EUR", UniqueReadablePaymentIdentifier = "CASH" }
        }
    };

    [Fact]
    public void ReceiptIsStoredReadBackAndArchivedByTheClosing()
    {
        Assert.IsType<TrustedFiscalModuleNoFiscalisation>(_module.ModulImplementation);
        Assert.NotNull(_provider.GetClientConfiguration(_clientId).InitializationDate);

        var documentGuid = Guid.NewGuid();
        Assert.NotNull(_module.CreateDocument(DocumentType.Receipt, documentGuid));
        Assert.NotNull(_module.StoreDocument(NewReceipt(documentGuid)));

        var stored = _module.FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid);
        Assert.Single(stored.Positions);
        Assert.Single(stored.Payments);

        Assert.NotNull(_module.ClosingCashPointClose(_user));
        Assert.NotNull(_module.GetLastClosingDateTime());
        Assert.Equal(DocumentType.EndOfDay, _module.GetLastClosingDocument().DocumentType);
        Assert.Empty(_module.FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments());
        Assert.Equal(documentGuid, _module.FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, 1).DocumentGuid);
    }

    [Fact]
    public void DocumentFailingValidationIsRefusedWithItsErrors()
    {
        var invalid = NewReceipt(Guid.NewGuid());
        invalid.Payments[0].Amount = -1m;
        invalid.Positions.Clear();

        Assert.Contains(_module.ValidateDocument(invalid), e => e.ErrorLevel == NorleZo.Common.Validation.ErrorLevel.Error);
        Assert.Throws<ValidationException>(() => _module.StoreDocument(invalid));
    }

    [Fact]
    public void AuditLogDocumentIsRefusedWithoutLicence()
    {
        var auditDocument = NewReceipt(Guid.NewGuid());
        auditDocument.DocumentType = DocumentType.AuditLog;
        Assert.Throws<LicenseException>(() => _module.StoreDocument(auditDocument));
    }
}
