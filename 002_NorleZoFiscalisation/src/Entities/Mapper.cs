/*
 * Turns a stored fiscal document into the metadata of its digital receipt, then turns that
 * metadata into the cloud's receipt model. Callers chain the two methods. The second step adds the
 * company, store, terminal, organization and base URL that the document does not carry. Fields
 * that the first step leaves unset (CustomDocumentType, ProcessId, ItemCodeArray) reach the cloud
 * model with whatever the caller set in between.
 */
using NorleZo.Fiscalisation.Model.Document;
using CloudReceiptMetaData = NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptMetaData;
using CloudReceiptPartner = NorleZo.Cloud.AzureBlob.Model.Receipts.ReceiptPartner;
using CloudUser = NorleZo.Cloud.AzureBlob.Model.Receipts.User;
using ReceiptMetaData = NorleZo.Fiscalisation.Model.Receipts.ReceiptMetaData;

namespace NorleZo.Fiscalisation.Entities
{
    /// <summary>
    /// Maps a stored document to the metadata of its digital receipt, and that to the cloud's
    /// receipt metadata.
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Reads the document's totals and positions through its own methods. Users holds User and
        /// SalesPerson with nulls dropped, so it has zero to two entries, and the same person is
        /// kept twice if both refer to them.
        /// </summary>
        public static ReceiptMetaData MapDocumentToReceiptMetaData(Document document, Guid documentGuid)
        {
            // Only the document is checked; documentGuid is copied as given, even when empty.
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // CancelledDocumentGuid is set only for a cancellation document that has a reference.
            // ItemIdArray keeps non-empty ids once each in their first order, e.g. "A", "", "A",
            // "B" gives ["A", "B"]. It is null when GetItemPositions returns null.
            return new ReceiptMetaData
            {
                DocumentType = document.DocumentType,
                NorleZoReceiptId = document.NorleZoReceiptId,
                DocumentGuid = documentGuid,
                DocumentNumber = document.DocumentNumber,
                DocumentId = document.DocumentId,
                BookDate = document.BookDate,
                Amount = document.GetTotalGrossAmount(),
                Partner = document.Partner,
                Users = new[] { document.User, document.SalesPerson }.Where(w => w != null).ToArray(),
                CancelledDocumentGuid = document.CancellationDocument ? document.DocumentReference?.DocumentGuid : null,
                ItemIdArray = document.GetItemPositions()?.Where(w => !string.IsNullOrEmpty(w.ItemId)).Select(s => s.ItemId).Distinct().ToArray()
            };
        }

        /// <summary>
        /// Copies the metadata field by field and casts enums to int. The partner and the users are
        /// rebuilt as cloud types, and a null partner or user list stays null.
        /// </summary>
        public static CloudReceiptMetaData MapReceiptMetaDataToCloudReceiptMetaData(ReceiptMetaData receiptMetaData, string companyNumber, string storeNumber,
            string terminalNumber, string organizationName, string digitalReceiptBaseUrl)
        {
            if (receiptMetaData == null)
            {
                throw new ArgumentNullException(nameof(receiptMetaData));
            }

            var partner = receiptMetaData.Partner;
            // The ReceiptId fallback uses the DocumentGuid as 32 hex digits without hyphens. If
            // there is neither an id nor a guid, a fresh Guid is drawn, so repeated calls for the
            // same metadata give different ids.
            return new CloudReceiptMetaData
            {
                // The receipt id is part of the receipt's public address, so it must be unique.
                ReceiptId = !string.IsNullOrEmpty(receiptMetaData.NorleZoReceiptId)
                    ? receiptMetaData.NorleZoReceiptId
                    : (receiptMetaData.DocumentGuid ?? Guid.NewGuid()).ToString("N"),
                DocumentType = (int)receiptMetaData.DocumentType,
                CustomDocumentType = receiptMetaData.CustomDocumentType,
                DocumentGuid = receiptMetaData.DocumentGuid,
                BookDate = receiptMetaData.BookDate,
                Amount = receiptMetaData.Amount,
                Partner = partner == null ? null : new CloudReceiptPartner
                {
                    Id = partner.Id,
                    Caption = partner.Caption,
                    PartnerType = (int)partner.PartnerType,
                    PartnerClassification = partner.PartnerClassification,
                    VatNumber = partner.VatNumber,
                    Street = partner.Street,
                    StreetNumber = partner.StreetNumber,
                    PostalCode = partner.PostalCode,
                    City = partner.City,
                    CountryCode = partner.CountryCode
                },
                CompanyNumber = companyNumber,
                StoreNumber = storeNumber,
                TerminalNumber = terminalNumber,
                OrganizationName = organizationName,
                DocumentNumber = receiptMetaData.DocumentNumber,
                DocumentId = receiptMetaData.DocumentId,
                Users = receiptMetaData.Users?.Select(s => new CloudUser { Id = s.Id, Caption = s.Caption }).ToArray(),
                ProcessId = receiptMetaData.ProcessId,
                CancelledDocumentGuid = receiptMetaData.CancelledDocumentGuid,
                ItemIdArray = receiptMetaData.ItemIdArray,
                ItemCodeArray = receiptMetaData.ItemCodeArray,
                DigitalReceiptBaseUrl = digitalReceiptBaseUrl
            };
        }
    }
}
