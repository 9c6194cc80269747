/*
 * Central table and column names for the document store's SQL access. Each nested class holds a
 * schema-qualified TableName plus column names, and most also have an IdField key column. Tables
 * relate through repeated column names, for example DocMetaData.DocPartnerId equals
 * DocPartner.IdField, while pure link tables such as DocMetaDataDocItem hold just two ID columns.
 * Every member is internal const, so each value is inlined where it is used.
 */
namespace NorleZo.Cloud.Shared.Provider
{
    internal static class SqlDsConstants
    {
        /// <summary>
        /// SchemaName and CloudSchemaName are not built into the TableName strings, which spell the
        /// schema out, so renaming a schema means editing both places.
        /// </summary>
        internal const string SchemaName = "DocumentStore";

        internal const string CloudSchemaName = "Cloud";

        /// <summary>
        /// IdField here is DocMetaDataId, the same column name as DocMetaData.IdField, just as in
        /// DocDigitalReceipt below.
        /// </summary>
        internal static class DocActualFileName
        {
            internal const string TableName = "DocumentStore.DocActualFileName";

            internal const string IdField = "DocMetaDataId";

            internal const string ActualFileName = "ActualFileName";
        }

        internal static class DocDigitalReceipt
        {
            internal const string TableName = "DocumentStore.DocDigitalReceipt";

            internal const string IdField = "DocMetaDataId";

            internal const string FilePath = "FilePath";

            internal const string DownloadTime = "DownloadTime";

            internal const string Email = "Email";
        }

        /// <summary>
        /// Its IdField name also appears as DocMetaData.DocFinalMetaDataId, and its DocTerminalId
        /// matches DocTerminal.IdField.
        /// </summary>
        internal static class DocFinalMetaData
        {
            internal const string TableName = "DocumentStore.DocFinalMetaData";

            internal const string IdField = "DocFinalMetaDataId";

            internal const string DocTerminalId = "DocTerminalId";

            internal const string ClosingIdentifierNumber = "ClosingIdentifierNumber";

            internal const string ClosingDate = "ClosingDate";

            internal const string ZipFileName = "ZipFileName";

            internal const string EndOfDayNumber = "EndOfDayNumber";

        }

        /// <summary>
        /// Has two identifiers: IdField DocItemId, matched by DocMetaDataDocItem.DocItemId, and a
        /// separate ItemId column.
        /// </summary>
        internal static class DocItem
        {
            internal const string TableName = "DocumentStore.DocItem";

            internal const string IdField = "DocItemId";

            internal const string ItemId = "ItemId";

        }

        internal static class DocItemCode
        {
            internal const string TableName = "DocumentStore.DocItemCode";

            internal const string IdField = "DocItemCodeId";

            internal const string ItemCodeId = "ItemCodeId";
        }

        /// <summary>
        /// This is the central table. Its IdField DocMetaDataId is the column used by every
        /// DocMetaData link table and by DocActualFileName and DocDigitalReceipt. Its DocProcessId,
        /// DocPartnerId and DocTerminalDescriptionId match those tables' IdField names.
        /// </summary>
        internal static class DocMetaData
        {
            internal const string TableName = "DocumentStore.DocMetaData";

            internal const string IdField = "DocMetaDataId";

            internal const string DocFinalMetaDataId = "DocFinalMetaDataId";

            internal const string ReceiptId = "ReceiptId";

            internal const string NorleZoReceiptId = "NorleZoReceiptId";

            internal const string DocumentType = "DocumentType";

            internal const string CustomDocumentType = "CustomDocumentType";

            internal const string FiscalDocNumber = "FiscalDocNumber";

            internal const string DocumentGuid = "DocumentGuid";

            internal const string DocumentNumber = "DocumentNumber";

            internal const string DocumentId = "DocumentId";

            internal const string BookDate = "BookDate";

            internal const string Amount = "Amount";

            internal const string HasFiscalResponse = "HasFiscalResponse";

            internal const string HasFiscalResponseSignature = "HasFiscalResponseSignature";

            internal const string DocProcessId = "DocProcessId";

            internal const string DocPartnerId = "DocPartnerId";

            internal const string DocTerminalDescriptionId = "DocTerminalDescriptionId";

            internal const string CancelledDocumentGuid = "CancelledDocumentGuid";
        }

        /// <summary>
        /// Link table with no IdField; each row pairs a DocMetaDataId with a DocItemId.
        /// </summary>
        internal static class DocMetaDataDocItem
        {
            internal const string TableName = "DocumentStore.DocMetaDataDocItem";

            internal const string DocMetaDataId = "DocMetaDataId";

            internal const string DocItemId = "DocItemId";
        }

        internal static class DocMetaDataDocUser
        {
            internal const string TableName = "DocumentStore.DocMetaDataDocUser";

            internal const string DocMetaDataId = "DocMetaDataId";

            internal const string DocUserId = "DocUserId";
        }

        /// <summary>
        /// The class name spells Metadata with a small d, as does its table. The payment card class
        /// below keeps that spelling, but its table is DocMetaDataDocPaymentCard, so go by the
        /// TableName string, not the class name.
        /// </summary>
        internal static class DocMetadataDocItemCode
        {
            internal const string TableName = "DocumentStore.DocMetadataDocItemCode";

            internal const string DocMetaDataId = "DocMetaDataId";

            internal const string DocItemCodeId = "DocItemCodeId";
        }

        internal static class DocMetadataDocPaymentCard
        {
            internal const string TableName = "DocumentStore.DocMetaDataDocPaymentCard";

            internal const string DocMetaDataId = "DocMetaDataId";

            internal const string DocPaymentCardId = "DocPaymentCardId";
        }

        /// <summary>
        /// IdField DocPartnerId matches DocMetaData.DocPartnerId; Id is a separate column, so keep
        /// the two apart.
        /// </summary>
        internal static class DocPartner
        {
            internal const string TableName = "DocumentStore.DocPartner";

            internal const string IdField = "DocPartnerId";

            internal const string Id = "Id";

            internal const string Caption = "Caption";

            internal const string PartnerType = "PartnerType";

            internal const string PartnerClassification = "PartnerClassification";

            internal const string Street = "Street";

            internal const string StreetNumber = "StreetNumber";

            internal const string PostalCode = "PostalCode";

            internal const string City = "City";

            internal const string CountryCode = "CountryCode";

            internal const string VatNumber = "VatNumber";

            internal const string TaxNumber = "TaxNumber";

            internal const string PartnerIdentificationType = "PartnerIdentificationType";

            internal const string PartnerIdentification = "PartnerIdentification";
        }

        /// <summary>
        /// IdField DocPaymentCardId matches the link table's DocPaymentCardId column.
        /// </summary>
        internal static class DocPaymentCard
        {
            internal const string TableName = "DocumentStore.DocPaymentCard";

            internal const string IdField = "DocPaymentCardId";

            internal const string CardNumberMasked = "CardNumberMasked";
        }

        /// <summary>
        /// IdField matches DocMetaData.DocProcessId; ProcessId is a separate column.
        /// </summary>
        internal static class DocProcess
        {
            internal const string TableName = "DocumentStore.DocProcess";

            internal const string IdField = "DocProcessId";

            internal const string ProcessId = "ProcessId";
        }

        internal static class DocTerminal
        {
            internal const string TableName = "DocumentStore.DocTerminal";

            internal const string IdField = "DocTerminalId";

            /// <summary>
            /// OrganisationId is spelled with an s here, while DocTerminalDescription uses
            /// OrganizationName with a z; use each string exactly as written.
            /// </summary>
            internal const string OrganisationId = "OrganisationId";

            internal const string TerminalId = "TerminalId";
        }

        /// <summary>
        /// Its IdField matches DocMetaData.DocTerminalDescriptionId, and store and terminal numbers
        /// are columns here, not in DocTerminal.
        /// </summary>
        internal static class DocTerminalDescription
        {
            internal const string TableName = "DocumentStore.DocTerminalDescription";

            internal const string IdField = "DocTerminalDescriptionId";

            internal const string OrganizationName = "OrganizationName";

            internal const string CompanyNumber = "CompanyNumber";

            internal const string StoreNumber = "StoreNumber";

            internal const string TerminalNumber = "TerminalNumber";
        }

        /// <summary>
        /// Follows the same pattern as DocPartner: IdField DocUserId links through
        /// DocMetaDataDocUser, and Id is a separate column.
        /// </summary>
        internal static class DocUser
        {
            internal const string TableName = "DocumentStore.DocUser";

            internal const string IdField = "DocUserId";

            internal const string Id = "Id";

            internal const string Caption = "Caption";

            internal const string FirstName = "FirstName";

            internal const string LastName = "LastName";

            internal const string TaxNumber = "TaxNumber";

            internal const string DateOfEntry = "DateOfEntry";
        }

        /// <summary>
        /// Lives in the Cloud schema and has no IdField; TerminalId and ReactivationDate are its
        /// only named columns.
        /// </summary>
        internal static class TerminalTempDeactivation
        {
            internal const string TableName = "Cloud.TerminalTempDeactivation";

            internal const string TerminalId = "TerminalId";

            internal const string ReactivationDate = "ReactivationDate";
        }

    }
}
