/*
 * Pairs a blob service client with the shared key credential; AzureServer uses the client for blob
 * calls and the key to sign SAS links. A null for either throws.
 */
using Azure.Storage;
using Azure.Storage.Blobs;
using System;

namespace NorleZo.Cloud.AzureBlob
{
    public class AzureStorageClient
    {
        public AzureStorageClient(BlobServiceClient blobServiceClient, StorageSharedKeyCredential sharedKey)
        {
            this.BlobServiceClient = blobServiceClient ?? throw new ArgumentNullException(nameof(blobServiceClient));
            this.SharedKey = sharedKey ?? throw new ArgumentNullException(nameof(sharedKey));
        }


        public BlobServiceClient BlobServiceClient { get; private set; }
        public StorageSharedKeyCredential SharedKey { get; private set; }
    }
}
