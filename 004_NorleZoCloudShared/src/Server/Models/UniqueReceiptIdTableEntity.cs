/*
 * Azure Table entity that stores a client's unique receipt id. The partition key is the client id,
 * and every entity shares one fixed row key, so each partition holds at most one such row.
 */
using Azure;
using Azure.Data.Tables;
using static NorleZo.Cloud.AzureBlob.Common.Constants;

namespace NorleZo.Cloud.Shared.Server.Models
{
    public class UniqueReceiptIdTableEntity : ITableEntity
    {
        /// <summary>
        /// The parameterless constructor lets the Tables SDK create the entity when reading rows.
        /// </summary>
        public UniqueReceiptIdTableEntity() { }

        public UniqueReceiptIdTableEntity(string uniqueClientId, string uniqueReceiptId)
        {
            PartitionKey = uniqueClientId;
            UniqueReceiptId = uniqueReceiptId;
        }

        public string PartitionKey { get; set; }

        public string RowKey { get; set; } = UNIQUE_RECEIPT_ID_ROW_KEY_VALUE;

        public System.DateTimeOffset? Timestamp { get; set; }

        public ETag ETag { get; set; }

        public string UniqueReceiptId { get; set; }
    }
}
