/*
 * Holds archive and entry names for taxonomy zip and tar files, the templates that build them, and
 * regular expressions that read closing and transaction numbers back out of those names.
 */
namespace NorleZo.Fiscalisation.Constants
{
	/// <summary>
	/// Folder and file name constants used in the Taxonomy store implementation.
	/// </summary>
	public static class TaxonomyStoreConstants
	{
		public const int FS_FILE_INITIAL_CLOSINGNUMBER = 1;
		internal const string FS_FILE_EXTENSION_ZIP = "zip";
		internal const string FS_FILE_EXTENSION_TAR = "tar";
        internal const string FS_TAR_FILE_FOLDER = "tar";
        internal const string FS_FILE_NAME_CLOSINGNUMBER_RX_KEY = "cln";
        internal const string FS_TRANSACTION_ENTRY_RX_KEY = "tnr";

        public const string FS_CASHPOINTCLOSING_FILE_ENTRY =  "CashpointClosing.json";
		public const string FS_CASHPOINTCLOSINGHEAD_FILE_ENTRY =  "Head.json";
		public const string FS_CASHPOINTCLOSINGSECURITY_FILE_ENTRY =  "Security.json";

		public static readonly string FS_FILE_NAME_FORMAT_ZIP =  "{0}_{1}.zip";
		public static readonly string FS_FILE_NAME_FORMAT_TAR = "{0}_{1}_{2}_{3}.tar";
        public static readonly string FS_REFERENCE_ZIP_FILE_NAME =  "references.zip";
		public static readonly string FS_REFERENCE_FILE_NAME =  "references.json";
		public static readonly string FS_TRANSACTION_ENTRY_FORMAT =  "Transaction_{0}.json";

		/// <summary>
		/// Only the start is anchored, and an optional eight-digit prefix with underscore may
		/// precede the number, so "12345678_42.zip" and "42.zip" both give cln = 42.
		/// </summary>
		internal static readonly string FS_FILE_NAME_RX = "^([0-9]{8}_)?(?<"+FS_FILE_NAME_CLOSINGNUMBER_RX_KEY+">[0-9]+)\\.zip";
		/// <summary>
		/// Doubled braces survive String.Format as the quantifier {8}, while {0} receives the
		/// closing number to look for.
		/// </summary>
		internal static readonly string FS_FILE_NAME_ZIP_CHECK_RX_FORMAT =  "^([0-9]{{8}}_)?{0}\\.zip";
		/// <summary>
		/// The "_{1}_{2}" suffix is optional, so a tar name matches with or without those two
		/// parts.
		/// </summary>
		internal static readonly string FS_FILE_NAME_TAR_CHECK_RX_FORMAT = "^([0-9]{{8}}_)?{0}(?:_{1}_{2})?\\.tar";
		/// <summary>
		/// Group names come from the _RX_KEY constants, so readers of a match must use those keys;
		/// "Transaction_15.json" gives tnr = 15.
		/// </summary>
		internal static readonly string FS_TRANSACTION_ENTRY_RX = "^Transaction_(?<"+FS_TRANSACTION_ENTRY_RX_KEY+">[0-9]+)\\.json";
	}
}
