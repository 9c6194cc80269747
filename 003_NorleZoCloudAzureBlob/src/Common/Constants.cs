using System;

namespace NorleZo.Cloud.AzureBlob.Common
{
    /// <summary>
    /// This class represents the shared constants of the .Net packages.
    /// </summary>
    public static class Constants
    {
        public static string SERVICE_DATETIMEFORMATUTC = "yyyy-MM-ddTHH:mm:ss.fffZ";
        public static string SERVICE_DATETIMEFORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

        /// <summary>
        /// Header name carrying the request id between services.
        /// </summary>
        public const string XREQUEST_HEADER = "x_request_id";

        #region Server names

        public static string DIGITALRECEIPT_DATABASENAME = "digitalreceipt";
        public static string DIGITALRECEIPT_DOWNLOADURLFORMAT = "https://portal.receipts.example/receipt/{0}";
        /// <summary>
        /// Partition key path used when creating the receipt container; documents must carry a
        /// matching partitionKey property.
        /// </summary>
        public static string DIGITALRECEIPT_PARTITIONKEY = "/partitionKey";

        /// <summary>
        /// Row key of a client's unique-receipt-id table row; the client id is its partition key.
        /// </summary>
        public const string UNIQUE_RECEIPT_ID_ROW_KEY_VALUE = "UniqueReceiptId";

        public const string TYPE_TRANSACTION = "transaction";
        public const string TYPE_FISCAL_CLIENT = "fiscal";
        public const string TYPE_DOC_TRANSACTION = "doctrans";
        public const string TYPE_DOC_RESPONSE = "docresp";
        public const string TYPE_DOC_EOD = "doceod";
        public const string TYPE_HEADER = "transactionheader";
        public const string TYPE_SECURITY = "security";
        public const string TYPE_CASHPOINTCLOSING = "zip";
        public const string TYPE_DELETETRANS = "del";
        public const string TYPE_DEP = "dep";
        public const string TYPE_XML = "xml";
        public const string TYPE_DEP131 = "dep131";
        public const string TYPE_TSE_TAR = "tar";
        public const string TYPE_ARCHIVE = "archive";
        public const string TYPE_BACKUP = "backup";
        /// <summary>
        /// Several export kinds below share the file type "zip", so the type alone cannot tell them
        /// apart.
        /// </summary>
        public const string TYPE_DIGITALRECEIPTMETADATA = "receiptMetaData";

        public const string EXPORT_PATH = "export";

        /// <summary>
        /// Deliberately the same value as TYPE_CASHPOINTCLOSING.
        /// </summary>
        public const string TYPE_EXPORT_CLOSING_JSON_ZIP = "zip";
        public const string TYPE_EXPORT_CLOSING_CSV = "zip";
        public const string TYPE_EXPORT_TSE_TAR_ZIP = "zip";
        public const string TYPE_EXPORT_FRANCE_ARCHIVE = "zip";

        /// <summary>
        /// Container name prefixes; the suffix is appended by callers.
        /// </summary>
        public const string CONTAINER_PREFIX_30DAYS = "30days-";

        public const string TYPE_SUPPORTPACKAGE_PATH = "SupportPackage";

        public const string CONTAINER_PREFIX_ACTUALDAY = "actualday-";

        public const string CONTAINER_PREFIX_DOCUMENTLIC = "10years-";

        public const string LOCAL_DEPT_FILENAME = "dep.dat";

        #endregion

        #region digital receipt

        /// <summary>
        /// SMTP configuration config file name
        /// </summary>
        public static string DIGITALRECEIPT_SMTPCONFIGURATIONFILE = "smtpConfiguration.config";

        /// <summary>
        /// SMPT configuration salt for encryption passwords
        /// </summary>
        public static string DIGITALRECEIPT_SMTPCONFIG_ENCRYPTIONSALT = "<encryption-salt>";

        /// <summary>
        /// SMPT configuration password for encryption passwords
        /// </summary>
        /// <param name="organisationId">The organisation id to generate the password</param>
        /// <returns>the encryption password</returns>
        public static string DIGITALRECEIPT_SMTPCONFIG_ENCRYPTIONPASSWORD(Guid organisationId)
        {
            // Derived per organisation, e.g. a Guid g gives "DRENC-" followed by g in its default
            // hyphenated form.
            return string.Format("DRENC-{0}", organisationId);
        }

        #endregion
    }
}
