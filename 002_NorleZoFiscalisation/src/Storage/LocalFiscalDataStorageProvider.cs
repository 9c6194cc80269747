/*
 * Builds local file-system storage for one client: a certificate store under
 * "<base>/<clientId>/certificates", plus document and receipt-id providers that share the same
 * base path. An empty base path falls back to the standard local store path from
 * TrustedFiscalModule.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Monitoring;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage;
using System;
using System.IO;

namespace NorleZo.Fiscalisation.Storage
{
    public class LocalFiscalDataStorageProvider : FiscalDataStorageProvider
    {
        /// <summary>
        /// Certificates go to "&lt;base&gt;/&lt;clientId&gt;/certificates"; documents and receipt
        /// ids use the same base path. An empty base path means the standard local store.
        /// </summary>
        public LocalFiscalDataStorageProvider(ILogger logger, Guid clientId,
            IMonitoringClient monitoringClient, string storageBasePath = "")
            : base(new CertificateFileSystemStore(
                GetCertificatesPath(storageBasePath, clientId), clientId), monitoringClient)
        {
            // The base constructor runs before this body, which is why GetCertificatesPath repeats
            // the empty-path fallback on its own.
            storageBasePath = string.IsNullOrEmpty(storageBasePath) ? TrustedFiscalModule.GetStaticStandardLocalStorePath() : storageBasePath;
            StorageBasePath = storageBasePath;
            DocumentStorageProvider = new LocalDocumentStorageProvider(logger, clientId, storageBasePath);
            UniqueReceiptIdProvider = new LocalUniqueReceiptIdProvider(logger, clientId, storageBasePath);
        }

        public override FiscalModuleEnvironment FiscalModuleEnvironment => FiscalModuleEnvironment.Local;

        private static string GetCertificatesPath(string storageBasePath, Guid clientId)
        {
            // Example: base "/data" gives "/data/<clientId>/certificates".
            string path = Path.Combine(string.IsNullOrEmpty(storageBasePath) ? TrustedFiscalModule.GetStaticStandardLocalStorePath() : storageBasePath, clientId.ToString());
            path = Path.Combine(path, "certificates");
            return path;
        }
    }
}
