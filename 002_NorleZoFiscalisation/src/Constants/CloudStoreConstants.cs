/*
 * Holds composite format strings that String.Format fills to build cloud store file names, plus a
 * default extension and a reference file name.
 */
namespace NorleZo.Fiscalisation.Constants
{
	/// <summary>
	/// Folder and file name constants used in Cloud store implementations.
	/// </summary>
	public static class CloudStoreConstants
	{
		internal const string FS_FILE_EXTENSION = "json";
		public static readonly string FS_FILE_NAME_FORMAT = "{0}_{1}_{2}.{3}";
		public static readonly string FS_TRANSACTION_FILE_NAME_FORMAT = "{0}_{1}_{2}_{3}.{4}";
		public static readonly string FS_TSE_TAR_FILE_NAME_FORMAT = "{0}_{1}_{2}_{3}_{4}_{5}.{6}";
		/// <summary>
		/// Unlike FS_FILE_NAME_FORMAT, the extension here is fixed text, so only two arguments are
		/// filled.
		/// </summary>
		public static readonly string FS_FUNCTIONCALL_FILE_NAME_FORMAT = "{0}_{1}_FunctionCall.json";
		public static readonly string FS_UPLOADDIGITALRECEIPT_FILE_NAME_FORMAT = "{0}_{1}_{2}.data";
		public static readonly string FS_UPLOADSTORAGEDATA_FILE_NAME_FORMAT = "{0}_{1}_StorageData_{2}.{3}";
		public static readonly string FS_UPLOADFRENCHARCHIVE_FILE_NAME_FORMAT = "{0}_{1}.archive";
		public static readonly string FS_UPLOADDOCUMENTSTORE_FILE_NAME_FORMAT = "{0}_{1}_{2}.document";
		public static readonly string FS_REFERENCE_ZIP_FILE_NAME = "references.json";
		/// <summary>
		/// Placeholder {1} appears twice, so one argument becomes both part of the name and the
		/// extension: "out", "csv", "_1" give "out/csv_1.csv".
		/// </summary>
		public static readonly string FS_EXPORT_FILE_NAME_FORMAT = "{0}/{1}{2}.{1}";
	}
}
