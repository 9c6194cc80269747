/*
 * Bundles an Azure Blob service client with the shared-key credentials for blob and table storage,
 * so callers receive them as one object. The client and both credentials are required and throw
 * ArgumentNullException when null.
 */
using Azure.Data.Tables;
using Azure.Storage;
using Azure.Storage.Blobs;
using System;

namespace NorleZo.Cloud.Shared
{
    public class AzureStorageClient
    {
        public AzureStorageClient(BlobServiceClient blobServiceClient, StorageSharedKeyCredential sharedKey, TableSharedKeyCredential tableSharedKey, string customDomainName)
        {
            BlobServiceClient = blobServiceClient ?? throw new ArgumentNullException(nameof(blobServiceClient));
            SharedKey = sharedKey ?? throw new ArgumentNullException(nameof(sharedKey));
            TableSharedKey = tableSharedKey ?? throw new ArgumentNullException(nameof(tableSharedKey));
            // Stored without checks, so CdnUrl may be null or empty.
            CdnUrl = customDomainName;
        }

        public BlobServiceClient BlobServiceClient { get; private set; }

        public StorageSharedKeyCredential SharedKey { get; private set; }

        public TableSharedKeyCredential TableSharedKey { get; private set; }

        public string CdnUrl { get; private set; }
    }
}
