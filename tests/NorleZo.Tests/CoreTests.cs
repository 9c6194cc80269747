using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Model.Document;
using Xunit;

namespace NorleZo.Tests;

/// <summary>
/// The core's receipt flow for a client without fiscalisation, as the service joins it: configuration provider,
/// FiscalModuleManagement, FiscalModulCreator, TrustedFiscalModule.
/// </summary>
public class CoreTests : IDisposable
{
    private readonly TestClients _clients = new();
    private readonly FiscalClient _client = ServiceHost.NewClient();
    private readonly TrustedFiscalModule _module;

    public CoreTests() => _module = _clients.Create(_client);

    public void Dispose() => _clients.Dispose();

    [Fact]
    public void ReceiptIsStoredReadBackAndArchivedByTheClosing()
    {
        Assert.IsType<TrustedFiscalModuleNoFiscalisation>(_module.ModulImplementation);
        Assert.NotNull(new FileConfigurationProvider(Path.Combine(_clients.Folder, "Config", "fiscalService.config.json"), NullLogger.Instance).GetClientConfiguration(_client.UniqueClientId).InitializationDate);

        var receipt = ServiceHost.NewReceipt(_client.UniqueClientId);
        var documentGuid = receipt.DocumentGuid;
        Assert.NotNull(_module.CreateDocument(DocumentType.Receipt, documentGuid));
        Assert.NotNull(_module.StoreDocument(receipt));

        var stored = _module.FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid);
        Assert.Single(stored.Positions);
        Assert.Single(stored.Payments);

        Assert.NotNull(_module.ClosingCashPointClose(_clients.User));
        Assert.NotNull(_module.GetLastClosingDateTime());
        Assert.Equal(DocumentType.EndOfDay, _module.GetLastClosingDocument().DocumentType);
        Assert.Empty(_module.FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments());
        Assert.Equal(documentGuid, _module.FiscalStorageProvider.DocumentStorageProvider.GetDocument(documentGuid, 1).DocumentGuid);
    }

    [Fact]
    public void DocumentFailingValidationIsRefusedWithItsErrors()
    {
        var invalid = ServiceHost.NewReceipt(_client.UniqueClientId);
        invalid.Payments[0].Amount = -1m;
        invalid.Positions.Clear();

        Assert.Contains(_module.ValidateDocument(invalid), e => e.ErrorLevel == NorleZo.Common.Validation.ErrorLevel.Error);
        Assert.Throws<ValidationException>(() => _module.StoreDocument(invalid));
    }

    [Fact]
    public void AuditLogDocumentIsRefusedWithoutLicence()
    {
        var auditDocument = ServiceHost.NewReceipt(_client.UniqueClientId);
        auditDocument.DocumentType = DocumentType.AuditLog;
        Assert.Throws<LicenseException>(() => _module.StoreDocument(auditDocument));
    }
}
