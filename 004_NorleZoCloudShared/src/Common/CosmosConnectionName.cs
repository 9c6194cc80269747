/*
 * Lists three connection names, pinned to the fixed values 0, 1 and 2.
 */
namespace NorleZo.Cloud.Shared.Common
{
    public enum CosmosConnectionName
    {
        DigitalReceiptCosmosDb = 0,
        DocumentStoreCosmosDb = 1,
        FiscalClientCosmosDb = 2,
    }
}
