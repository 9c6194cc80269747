/*
 * Builds a fifteen-minute, account-key-signed SAS URL granting the given permissions on one blob.
 */
using System;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Sas;

namespace NorleZo.Cloud.AzureBlob.Server
{
    public static class SasGenerator
    {
        private static string GetBlobSasUrl(BlobContainerClient container, string blobName, StorageSharedKeyCredential key, BlobContainerSasPermissions sasPermissions)
        {
            BlobSasBuilder b = new BlobSasBuilder
            {
                BlobContainerName = container.Name,
                BlobName = blobName,
                Resource = "b"
            };

            // Starting five minutes early lets a service whose clock differs slightly still accept
            // the token.
            b.StartsOn = DateTimeOffset.UtcNow.AddMinutes(-5);
            b.ExpiresOn = DateTimeOffset.UtcNow.AddMinutes(10);

            b.SetPermissions(sasPermissions);

            // The account key signs the builder's fields into the query string.
            string queryParameters = b.ToSasQueryParameters(key).ToString();

            // The signed query goes after "?" on the block blob's URI.
            return container.GetBlockBlobClient(blobName).Uri + "?" + queryParameters;
        }
    }
}
