/*
 * Abstract holder of one client's storage services: the document store, the unique receipt id
 * provider, cloud servers, the certificate store and the monitoring client. Subclasses set the
 * environment and the protected setters. The obsolete StorageBasePath setter pushes its value down
 * into the local providers.
 */
using NorleZo.Cloud.AzureBlob;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage;

namespace NorleZo.Fiscalisation.Storage;

/// <summary>
/// Base class for fiscal data storages.
/// </summary>
public abstract class FiscalDataStorageProvider
{
    public abstract FiscalModuleEnvironment FiscalModuleEnvironment { get; }

    /// <summary>
    /// Starts as an empty dictionary, so reading it before a subclass fills it never gives null.
    /// </summary>
    public Dictionary<string, ICloudServer> CloudServers { get; protected set; } = new Dictionary<string, ICloudServer>();

    protected readonly ICertificateStore _certificateStore;

    protected FiscalDataStorageProvider(ICertificateStore certificateStore, IMonitoringClient monitoringClient)
    {
        _certificateStore = certificateStore ?? throw new ArgumentNullException(nameof(certificateStore));
        MonitoringClient = monitoringClient ?? throw new ArgumentNullException(nameof(monitoringClient));
    }

    public IDocumentStorageProvider DocumentStorageProvider { get; protected set; }

    public IUniqueReceiptIdProvider UniqueReceiptIdProvider { get; protected set; }

    public IMonitoringClient MonitoringClient { get; private set; }

    /// <summary>
    /// Internal and virtual, so a subclass can return another store than the one passed to the
    /// constructor.
    /// </summary>
    internal virtual ICertificateStore GetCertificateStore()
    {
        return _certificateStore;
    }

    public string CloudDbConnectionString { get; protected set; }

    private string _storageBasePath = null;

    [Obsolete("Do not use anymore according to cloud fiscalisation.")]
    public string StorageBasePath
    {
        get => _storageBasePath;
        // The value is copied only into providers that are already set and are of the local types.
        // A provider assigned afterwards does not receive it, so this setter has to be called
        // after DocumentStorageProvider and UniqueReceiptIdProvider are set.
        set
        {
            _storageBasePath = value;
            if (DocumentStorageProvider is LocalDocumentStorageProvider localDocumentStorageProvider)
            {
                localDocumentStorageProvider.StorageBasePath = value;
            }

            if (UniqueReceiptIdProvider is LocalUniqueReceiptIdProvider localUniqueReceiptIdProvider)
            {
                localUniqueReceiptIdProvider.StorageBasePath = value;
            }
        }
    }
}
