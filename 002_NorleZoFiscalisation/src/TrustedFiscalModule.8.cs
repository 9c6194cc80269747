using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DebugInfoWriter;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace NorleZo.Fiscalisation;

public abstract class TrustedFiscalModuleBase : LoggingBase
{
    private FiscalDataStorageProvider _fiscalDataStorageProvider;
    protected readonly FiscalClient Client;
    protected readonly IDebugInfoWriter DebugInfoWriter;

    protected TrustedFiscalModuleBase(FiscalClient client, ILogger logger, string logSource, FiscalDataStorageProvider storageProvider) : base(logger, logSource)
    {
        Client = client ?? throw new ArgumentNullException(nameof(client));
        _fiscalDataStorageProvider = storageProvider ?? throw new ArgumentNullException(nameof(storageProvider));
        // Runs after the null checks, so client is non-null here. The writer is keyed by the
        // client's UniqueClientId.
        DebugInfoWriter = DebugInfoWriterFactory.Instance.CreateWriter(client.UniqueClientId, _fiscalDataStorageProvider);
    }

    public FiscalClient FiscalClient => Client;
    public FiscalDataStorageProvider FiscalStorageProvider => _fiscalDataStorageProvider;
    protected FiscalModuleEnvironment FiscalModuleEnvironment => _fiscalDataStorageProvider.FiscalModuleEnvironment;

    /// <summary>
    /// Plain concatenation with no checks: store "0042", terminal "07" and separator '-' give
    /// "0042-07". The id stays unambiguous only while the separator does not occur in the store
    /// number.
    /// </summary>
    public static string GetUniqueCashRegisterId(string storeNumber, string terminalNumber, char countrySeparator) => $"{storeNumber}{countrySeparator}{terminalNumber}";

    /// <summary>
    /// The excluded items come from GetItemsExcludedFromRevenue, which derived modules may
    /// override.
    /// </summary>
    public Document GetEndOfDayDocument(FiscalClient client, bool closeMonth = false, User user = null)
    {
        return FiscalStorageProvider.DocumentStorageProvider.GetEndOfDayDocument(FiscalClient, closeMonth, user, GetItemsExcludedFromRevenue());
    }

    [Obsolete("Do not use anymore according to cloud fiscalisation.")]
    public string GetStorageBasePath() => _fiscalDataStorageProvider.StorageBasePath;

    [Obsolete("Do not use anymore according to cloud fiscalisation.")]
    public string GetClientStoragePath() => Path.Combine(_fiscalDataStorageProvider.StorageBasePath, Client.UniqueClientId.ToString());

    public List<DebugInfoModel> GetDebugInfoModels()
    {
        var debugInfos = DebugInfoWriter.GetDebugInfos();
        return debugInfos;
    }

    /// <summary>
    /// Writes one zip entry per exported payload, named by its path. Each payload stream is closed
    /// once it has been copied.
    /// </summary>
    public void ExportDebugInfo(Stream stream, string identifier)
    {
        ZipOutputStream zipStream = new ZipOutputStream(stream);
        var filePayloadTuples = DebugInfoWriter.ExportDebugInfo(identifier);
        foreach (var filePayload in filePayloadTuples)
        {
            var (filePayload1, filepath) = filePayload;
            var zipEntry = new ZipEntry(filepath) { DateTime = DateTime.Now };
            zipStream.PutNextEntry(zipEntry);

            StreamUtils.Copy(filePayload1, zipStream, new byte[4096]);
            zipStream.CloseEntry();
            filePayload1.Close();
        }

        // Close still writes the zip directory, but the caller's stream stays open for the caller
        // to read or dispose.
        zipStream.IsStreamOwner = false;
        zipStream.Close();
    }

    /// <summary>
    /// Null means no business transaction types are excluded from revenue.
    /// </summary>
    protected virtual List<(BusinessTransactionType businessTransactionType, bool includeCustomerVatId)> GetItemsExcludedFromRevenue()
    {
        return null;
    }
}

public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
{
}
