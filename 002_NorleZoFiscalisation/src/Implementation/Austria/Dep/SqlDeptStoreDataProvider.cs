/*
 * Persists journal bookkeeping in SQL Server through Dapper. For each terminal id,
 * Archive_AT.DepMetaData keeps rows tagged First, Last, LastSigned and FirstUnsigned, each holding
 * a stored line as text. StoreReceiptLine maintains these rows inside one transaction, and the
 * read methods fetch one tagged row, splitting it with DepStoreBase.EvaluateDepLine when a
 * ReceiptLine is wanted. Archive_AT.DepMonthReceipt is a separate table of month receipts that
 * this class only inserts into and queries by book date. Each public method opens its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class SqlDeptStoreDataProvider : IDeptStoreDataProvider
    {
        private readonly string _connectionString;
        private readonly ILogger _logger;

        public SqlDeptStoreDataProvider(ILogger logger, string connectionString)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException(nameof(connectionString));

            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns the text of one tagged row, or null when the terminal has none. TOP 1 has no
        /// ORDER BY, so the result depends on there being a single row per tag; StoreReceiptLine
        /// keeps it that way by creating a tag only when it is absent.
        /// </summary>
        public string GetLine(Guid uniqueClientId, DeptStoreLineType lineType)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string sql = "SELECT Top 1 * FROM Archive_AT.DepMetaData WHERE TerminalId = @TerminalId AND LineType = @LineType ";
                var data = connection.QueryFirstOrDefault<DtoDepMetaData>(sql, new { TerminalId = uniqueClientId, LineType = lineType });

                return data?.DepData;
            }
        }

        /// <summary>
        /// An absent or empty row gives null. The revenue sum from EvaluateDepLine is discarded,
        /// and only the flag is attached to the rebuilt line.
        /// </summary>
        public ReceiptLine GetReceiptLine(Guid uniqueClientId, DeptStoreLineType lineType)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            string line = GetLine(uniqueClientId, lineType);

            if (string.IsNullOrEmpty(line))
                return null;

            string rawReceiptLine = DepStoreBase.EvaluateDepLine(line, out _, out string receiptFlag);
            return new ReceiptLine(rawReceiptLine, receiptFlag, true);
        }

        /// <summary>
        /// Keeps the four tags current. The first store creates First, Last and either LastSigned
        /// or FirstUnsigned. Later stores overwrite Last; a valid signature also advances
        /// LastSigned and deletes FirstUnsigned, while an invalid one sets FirstUnsigned only if
        /// none exists. For lines L1 valid, L2 and L3 invalid, then L4 valid: after L3, Last=L3 and
        /// FirstUnsigned=L2; after L4, Last=L4, LastSigned=L4 and FirstUnsigned is gone.
        /// </summary>
        public void StoreReceiptLine(Guid uniqueClientId, string norlezoDepLine, bool isSignatureValid)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(norlezoDepLine))
                throw new ArgumentNullException(nameof(norlezoDepLine));

            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                using SqlTransaction transaction = connection.BeginTransaction();

                string sqlGetCurrentMetaData = $"SELECT * FROM Archive_AT.DepMetaData WHERE TerminalId = @TerminalId";
                var currentMetaData = connection.Query<DtoDepMetaData>(sqlGetCurrentMetaData, new { TerminalId = uniqueClientId }, transaction, buffered: true)?.ToList();

                if (currentMetaData != null && currentMetaData.Count() > 0)
                {
                    // Existing rows must include a Last row; otherwise First throws and the
                    // transaction rolls back.
                    _UpdateDepRow(currentMetaData.First(e => e.LineType == DeptStoreLineType.Last).DepMetaDataId, norlezoDepLine, connection, transaction);
                    var partiallyMetaData = currentMetaData.FirstOrDefault(e => e.LineType == DeptStoreLineType.LastSigned);
                    var unsignedMetaData = currentMetaData.FirstOrDefault(e => e.LineType == DeptStoreLineType.FirstUnsigned);

                    if (isSignatureValid)
                    {
                        if (partiallyMetaData != null)
                            _UpdateDepRow(partiallyMetaData.DepMetaDataId, norlezoDepLine, connection, transaction);
                        else
                            _CreateDepRow(uniqueClientId, DeptStoreLineType.LastSigned, norlezoDepLine, connection, transaction);

                        if (unsignedMetaData != null)
                            _DeleteDepRow(unsignedMetaData.DepMetaDataId, connection, transaction);
                    }
                    else
                    {
                        // An existing FirstUnsigned row is left alone, so it keeps the earliest
                        // unsigned line since the last valid one.
                        if (unsignedMetaData == null)
                            _CreateDepRow(uniqueClientId, DeptStoreLineType.FirstUnsigned, norlezoDepLine, connection, transaction);
                    }
                }
                else
                {
                    _CreateDepRow(uniqueClientId, DeptStoreLineType.First, norlezoDepLine, connection, transaction);
                    _CreateDepRow(uniqueClientId, DeptStoreLineType.Last, norlezoDepLine, connection, transaction);
                    _CreateDepRow(uniqueClientId, isSignatureValid ? DeptStoreLineType.LastSigned : DeptStoreLineType.FirstUnsigned, norlezoDepLine, connection, transaction);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Removes every tag for the terminal, so the next StoreReceiptLine takes the no-rows
        /// branch and records a new First line.
        /// </summary>
        public void ClearMetaDataForClient(Guid uniqueClientId)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            using SqlConnection connection = new SqlConnection(_connectionString);

            string sql = "DELETE Archive_AT.DepMetaData WHERE TerminalId = @TerminalId";
            connection.Execute(sql, new { TerminalId = uniqueClientId });
        }
        
        /// <summary>
        /// Returns an empty list, not null, when no rows match.
        /// </summary>
        public List<ReceiptLine> GetMonthReceiptLines(Guid uniqueClientId, DateTimeOffset fromdate, DateTimeOffset tillDate)
        {
            List<ReceiptLine> monthlyReceiptLines = new List<ReceiptLine>();

            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            using SqlConnection connection = new SqlConnection(_connectionString);

            string sql = $"SELECT * FROM Archive_AT.DepMonthReceipt WHERE TerminalId = @TerminalId AND BookDate between @FromDate and @TillDate";
            // Both bounds are reduced to midnight and BETWEEN includes both ends, but the lower
            // bound is the day after fromdate. With fromdate on the 31st of one month and tillDate
            // on the 30th of the next, book dates from the 1st at midnight up to the 30th at
            // midnight are selected.
            var monthReceipts = connection.Query<DtoDepMonthReceipt>(sql, new { TerminalId = uniqueClientId, FromDate = fromdate.Date.AddDays(1), TillDate = tillDate.Date }, buffered: true)?.ToList();

            if (monthReceipts != null)
            {
                foreach (var monthReceipt in monthReceipts)
                {
                    string rawReceiptLine = DepStoreBase.EvaluateDepLine(monthReceipt.DepData, out _, out string receiptFlag) ;
                    // Each row is split the same way as in GetReceiptLine, with the revenue sum
                    // dropped; the flag comes from the stored text, and the row's Flag column is
                    // not used.
                    monthlyReceiptLines.Add(new ReceiptLine(rawReceiptLine, receiptFlag, true));
                }
            }

            return monthlyReceiptLines;
        }
        
        /// <summary>
        /// A plain insert, so repeated calls add repeated rows; the flag is stored both inside
        /// depData and in its own Flag column.
        /// </summary>
        public void StoreMonthReceiptLine(Guid uniqueClientId, string depData, string receiptFlag, DateTimeOffset bookDate)
        {
            using SqlConnection connection = new SqlConnection(_connectionString);

            string sql = $"INSERT INTO Archive_AT.DepMonthReceipt (TerminalId, BookDate, DepData, Flag) VALUES (@TerminalId, @BookDate, @DepData, @ReceiptFlag)";
            connection.Execute(sql, new { TerminalId = uniqueClientId, BookDate = bookDate, DepData = depData, ReceiptFlag = receiptFlag });
        }

        /// <summary>
        /// When a transaction is open on the connection, it must be passed in here, because ADO.NET
        /// rejects a command that runs on a connection with a pending local transaction without
        /// being attached to it.
        /// </summary>
        private static void _CreateDepRow(Guid uniqueClientId, DeptStoreLineType lineType, string depData, SqlConnection connection, SqlTransaction transaction = null)
        {
            string sql = $"INSERT INTO Archive_AT.DepMetaData (TerminalId, LineType, DepData) VALUES (@TerminalId, @LineType, @DepData)";
            connection.Execute(sql, new { TerminalId = uniqueClientId, LineType = lineType, DepData = depData }, transaction);
        }

        private static void _UpdateDepRow(long depMetaDataId, string depData, SqlConnection connection, SqlTransaction transaction = null)
        {
            string sql = $"UPDATE Archive_AT.DepMetaData SET DepData = @DepData WHERE DepMetaDataId = @DepMetaDataId";
            connection.Execute(sql, new { DepMetaDataId = depMetaDataId, DepData = depData }, transaction);
        }

        private static void _DeleteDepRow(long depMetaDataId, SqlConnection connection, SqlTransaction transaction = null)
        {
            string sql = $"DELETE Archive_AT.DepMetaData WHERE DepMetaDataId = @DepMetaDataId";
            connection.Execute(sql, new { DepMetaDataId = depMetaDataId }, transaction);
        }
    }

    /// <summary>
    /// Row shapes that Dapper fills by matching column names to these properties.
    /// </summary>
    internal class DtoDepMetaData
    {
        internal long DepMetaDataId { get; set; }
        internal Guid TerminalId { get; set; }
        internal DeptStoreLineType LineType { get; set; }
        internal string DepData { get; set; }
    }

    internal class DtoDepMonthReceipt
    {
        internal long DepMonthReceiptId { get; set; }
        internal Guid TerminalId { get; set; }
        internal DateTimeOffset Bookdate { get; set; }
        internal string DepData { get; set; }
        internal string Flag { get; set; }
    }
}
