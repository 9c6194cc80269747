/*
 * Models a digital receipt serialized with camel-case JSON names. It is filled from
 * ReceiptMetaData either through the constructor or through the static ReceiptFromMetaData copier.
 * The copy derives a partition key from store and terminal numbers, prefers a custom document
 * type, and generates a new document GUID when none is given. Cancelled, Filename, ContainerName,
 * DownloadTime and Email are not set by the copy and keep their defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace NorleZo.Cloud.AzureBlob.Model.Receipts
{
    /// <summary>
    /// Represents a digital receipt model.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Receipt
    {
        public Receipt()
        {

        }
        /// <summary>
        /// Throws on null metadata before any property is set.
        /// </summary>
        public Receipt(ReceiptMetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException();

            ReceiptFromMetaData(this, metaData);
        }

        #region Properties

        public string Id { get; set; }
        public string CompanyNumber { get; set; }
        public string StoreNumber { get; set; }
        public string TerminalNumber { get; set; }
        public string PartitionKey { get; set; }

        public int DocumentType { get; set; }
        public Guid DocumentGuid { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentId { get; set; }
        public DateTimeOffset? BookDate { get; set; }
        public decimal Amount { get; set; }
        public User[] Users { get; set; }
        public ReceiptPartner Partner { get; set; }
        public string[] Items { get; set; }
        public string[] ItemCodes { get; set; }
        public string ProcessId { get; set; }

        public bool Cancelled { get; set; }
        public string Filename { get; set; }
        public string ContainerName { get; set; }
        public DateTimeOffset? DownloadTime { get; set; }
        public string Email { get; set; }

        #endregion

        public static void ReceiptFromMetaData(Receipt receipt, ReceiptMetaData metaData)
        {
            if (receipt == null)
                throw new ArgumentNullException(nameof(receipt));
            if (metaData == null)
                throw new ArgumentNullException(nameof(metaData));

            receipt.Id = metaData.ReceiptId;
            receipt.CompanyNumber = metaData.CompanyNumber;
            receipt.StoreNumber = metaData.StoreNumber;
            receipt.TerminalNumber = metaData.TerminalNumber;
            // The partition key joins store and terminal with a pipe, so store 12 and terminal 3
            // give "12|3". A null part becomes empty, giving "12|".
            receipt.PartitionKey = $"{metaData.StoreNumber}|{metaData.TerminalNumber}";
            // CustomDocumentType, when set, overrides DocumentType.
            receipt.DocumentType = metaData.CustomDocumentType ?? metaData.DocumentType;
            // A fresh GUID is generated on each copy when the metadata has none, so copying the
            // same metadata twice yields different DocumentGuid values.
            receipt.DocumentGuid = metaData.DocumentGuid ?? Guid.NewGuid();
            receipt.DocumentNumber = metaData.DocumentNumber;
            receipt.DocumentId = metaData.DocumentId;
            receipt.BookDate = metaData.BookDate;
            receipt.Amount = metaData.Amount;
            receipt.Users = metaData.Users;
            receipt.Partner = metaData.Partner;
            receipt.Items = metaData.ItemIdArray;
            receipt.ItemCodes = metaData.ItemCodeArray;
            receipt.ProcessId = metaData.ProcessId;
        }
    }
}
