/*
 * Holds file names for stored fiscal data: composite-format strings joining their arguments with
 * underscores, then a dot and the extension, plus one fixed reference name.
 */
namespace NorleZo.Fiscalisation.Constants
{
    public static class TaxonomyCloudStoreConstants
    {
        /// <summary>
        /// Internal, so only this assembly sees it; for example, formatting FS_FILE_NAME_FORMAT
        /// with "1", "A", "B", "json" gives "1_A_B.json".
        /// </summary>
        internal const string FS_FILE_EXTENSION = "json";

        /// <summary>
        /// $"{version}_{OrganizationId}_{RegisterId}.{bz2}"
        /// </summary>
        public static readonly string FS_FILE_NAME_FORMAT = "{0}_{1}_{2}.{3}";

        /// <summary>
        /// $"{transactionNo}_{version}_{OrganizationId}_{RegisterId}.{bz2}"
        /// </summary>
        public static readonly string FS_TRANSACTION_FILE_NAME_FORMAT = "{0}_{1}_{2}_{3}.{4}";

        public static readonly string FS_REFERENCE_ZIP_FILE_NAME = "references.json";
    }
}
