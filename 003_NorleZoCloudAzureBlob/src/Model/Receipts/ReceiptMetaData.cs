using System;

namespace NorleZo.Cloud.AzureBlob.Model.Receipts
{
    /// <summary>
    /// Represents a digital receipt metadata model.
    /// This model is based on transaction metadata model.
    /// </summary>
    public class ReceiptMetaData
    {
        public ReceiptMetaData()
        {
        }


        public string ReceiptId { get; set; }
        public int DocumentType { get; set; }
        /// <summary>
        /// Takes precedence over DocumentType when the receipt is built.
        /// </summary>
        public int? CustomDocumentType { get; set; }
        /// <summary>
        /// Optional; a receipt built without it gets a freshly generated Guid.
        /// </summary>
        public Guid? DocumentGuid { get; set; }
        /// <summary>
        /// Non-nullable here, so an unset value arrives on the receipt as the default
        /// DateTimeOffset, not null.
        /// </summary>
        public DateTimeOffset BookDate { get; set; }

        public decimal Amount { get; set; }
        public ReceiptPartner Partner { get; set; }
        public string CompanyNumber { get; set; }
        public string StoreNumber { get; set; }
        public string TerminalNumber { get; set; }
        public string OrganizationName { get; set; }

        public string DocumentNumber { get; set; }
        public string DocumentId { get; set; }
        public User[] Users { get; set; }

        public string ProcessId { get; set; }

        /// <summary>
        /// Not copied onto the receipt by the receipt mapping.
        /// </summary>
        public Guid? CancelledDocumentGuid { get; set; }

        #region receipt additionals

        /// <summary>
        /// A key/value object of product code as key and product id as value
        /// </summary>
        public string[] ItemIdArray { get; set; }

        /// <summary>
        /// A key/value object of product id as key and product code as value
        /// </summary>
        public string[] ItemCodeArray { get; set; }

        /// <summary>
        /// The digital receipt base url to generate DigitalReceipt reference urls.
        /// </summary>
        public string DigitalReceiptBaseUrl { get; set; }

        #endregion
    }
}
