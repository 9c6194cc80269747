/*
 * Defines the storage servers and Cosmos DB connections the library can target. Explicit values
 * fix each member's integer, so reordering members does not change them.
 */
namespace NorleZo.Cloud.AzureBlob.Common
{
    public enum CloudServerName
    {
        PermanentCloudStorage = 0,
        DigitalReceiptCloudStorage = 1,
        DataCloudStorage = 2,
        DocumentCloudStorage = 3,
        BackupStorage = 4,
        NORLEZO = 5,
        Permanent = 6,
        TaxonomyStorage = 7,
        CloudFiscalRS = 8
    }

    public enum CosmosConnectionName
    {
        DigitalReceiptCosmosDb = 0,
        DocumentStoreCosmosDb = 1,
        FiscalClientCosmosDb = 2,
    }
}
