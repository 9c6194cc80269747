using System;
using System.IO;
using NorleZo.Cloud.AzureBlob;
using NorleZo.Cloud.AzureBlob.Common;
using NorleZo.Cloud.Shared;
using NorleZo.Cloud.Shared.Common;
using NorleZo.Cloud.Shared.DebugInfoWriter;

namespace NorleZo.Fiscalisation.Storage.DebugInfoWriter
{
  /// <summary>
  /// Singleton factory that builds debug info writers keyed by client id; the private constructor
  /// leaves Instance as the only way to reach it.
  /// </summary>
  public class DebugInfoWriterFactory
  {
    private const string DEBUG_PATH = "debug";

    /// <summary>
    /// Hide standard constructor.
    /// </summary>
    private DebugInfoWriterFactory()
    {
    }

    /// <summary>
    /// Factory instance.
    /// </summary>
    public static DebugInfoWriterFactory Instance
    {
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// Create debug info writer instance based on environment value in storage container.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="fiscalDataStorageProvider"></param>
    /// <returns></returns>
    public IDebugInfoWriter CreateWriter(Guid clientId, FiscalDataStorageProvider fiscalDataStorageProvider)
    {
      // An empty Guid is rejected as well as null input, because the id becomes part of the folder
      // path or container name.
      if (clientId == Guid.Empty)
      {
        throw new ArgumentNullException("clientId");
      }

      if (fiscalDataStorageProvider == null)
      {
        throw new ArgumentNullException("fiscalDataStorageProvider");
      }

      IDebugInfoWriter debugWriter = null;

      // The Local environment gets a file writer under StorageBasePath; the Cloud environment
      // gets a blob writer.
      if (fiscalDataStorageProvider.FiscalModuleEnvironment == Configuration.FiscalModuleEnvironment.Local)
      {
        debugWriter = CreateFileWriter(clientId, fiscalDataStorageProvider.StorageBasePath);
      }
      else
      {
        // The blob writer uses the cloud server registered under the NORLEZO enum name.
        ICloudServer cloudServer = fiscalDataStorageProvider.CloudServers[CloudServerName.NORLEZO.ToString()];
        debugWriter = CreateBlobWriter(clientId, cloudServer);
      }

      return debugWriter;
    }

    // creator methods

    public IDebugInfoWriter CreateFileWriter(Guid clientId, string storageBasePath)
    {
      if (clientId == Guid.Empty)
      {
        throw new ArgumentNullException("clientId");
      }

      if (string.IsNullOrWhiteSpace(storageBasePath))
      {
        throw new ArgumentNullException("storageBasePath");
      }

      // For example, base "/data" and client id g give "/data/g/debug", so each client gets its
      // own debug folder.
      string debugPath = Path.Combine(storageBasePath, clientId.ToString(), DEBUG_PATH);
      return new FileDebugInfoWriter(debugPath);
    }

    public IDebugInfoWriter CreateBlobWriter(Guid clientId, ICloudServer cloudServer)
    {
      if (clientId == Guid.Empty)
      {
        throw new ArgumentNullException("clientId");
      }

      if (cloudServer == null)
      {
        throw new ArgumentNullException("cloudServer");
      }

      // The container name is the Guid in its default lowercase hyphenated form followed by
      // "-debug".
      return new BlobDebugInfoWriter(cloudServer, $"{clientId}-{DEBUG_PATH}");
    }

    #region members
    /// <summary>
    /// Created eagerly in the static initialiser, which the runtime runs once, so no locking is
    /// needed.
    /// </summary>
    private static readonly DebugInfoWriterFactory _instance = new DebugInfoWriterFactory();
    #endregion
  }
}
