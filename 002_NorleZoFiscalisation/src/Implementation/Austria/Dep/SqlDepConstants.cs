/*
 * Groups the table and column name constants for two tables that share one schema.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    internal static class SqlDepConstants
    {
        #region [Metadata]

        internal static class DepMetaData
        {
            /// <summary>
            /// Resolves to "Archive_AT.DepMetaData"; SchemaName is a const, so its position below
            /// does not matter.
            /// </summary>
            internal const string TableName = SchemaName + ".DepMetaData";
            internal const string IdField = "DepMetaDataId";

            internal const string TerminalId = "TerminalId";
            internal const string LineType = "LineType";
            internal const string DepData = "DepData";
        }

        #endregion

        #region [DepMonthReceipt]

        internal static class DepMonthReceipt
        {
            internal const string TableName = SchemaName + ".DepMonthReceipt";
            internal const string IdField = "DepMonthReceiptId";


            internal const string TerminalId = "TerminalId";
            internal const string BookDate = "BookDate";
            internal const string DepData = "DepData";
            internal const string Flag = "Flag";
        }

        #endregion

        /// <summary>
        /// Changing this renames the qualified table names of both nested classes at once.
        /// </summary>
        internal const string SchemaName = "Archive_AT";
    }
}
