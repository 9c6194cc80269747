/*
 * Keeps a client's receipt journal as daily append blobs named dep/yyyyMMdd.dep, in a container
 * named after the client id, and mirrors the key lines (first, last, last signed, first unsigned)
 * through IDeptStoreDataProvider. Writes go to the blob first and then to the metadata.
 * Single-line reads come from the metadata alone. Date-range reads list the client's blobs, keep
 * those whose file-name date fits, and parse each line up to the first empty one. IsEmpty and the
 * separator check depend only on the last-line metadata, so once Archive clears it the store looks
 * empty while the blobs remain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.AzureBlob;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class CloudDepStore : IDepStore, IMonthReceiptDepStore
    {
        private readonly ILogger _logger;
        private readonly ICloudServer _storageServer;
        private readonly IDeptStoreDataProvider _dataProvider;

        public CloudDepStore(ILogger logger, IDeptStoreDataProvider deptStoreDataProvider, ICloudServer deptStoreCloudServer)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dataProvider = deptStoreDataProvider ?? throw new ArgumentNullException(nameof(deptStoreDataProvider));
            _storageServer = deptStoreCloudServer ?? throw new ArgumentNullException(nameof(deptStoreCloudServer));
        }

        /// <summary>
        /// Deletes only the client's metadata rows and leaves the journal blobs in place; with the
        /// metadata gone, a later ArchiveExists reports whether any blob is left.
        /// </summary>
        public void Archive(Guid uniqueClientId)
        {
            _dataProvider.ClearMetaDataForClient(uniqueClientId);
        }

        /// <summary>
        /// Tells whether the blobs still hold the journal start recorded in metadata. Blobs dated
        /// up to the first line's BookDate are taken in name order: none gives false, two or more
        /// give true, and exactly one gives true only when its first line equals the stored first
        /// line character for character.
        /// </summary>
        public bool ArchiveExists(Guid uniqueClientId)
        {
            string firstDepFileLine = _ReadFirstLine(uniqueClientId);

            // Without a stored first line, the answer is simply whether the client's container
            // lists any blob.
            if (string.IsNullOrEmpty(firstDepFileLine))
            {
                // no dep lines exist, just check if files not exist as well
                return _storageServer.GetBlobs(uniqueClientId.ToString()).Any();
            }

            ReceiptLine firstDep = new ReceiptLine(firstDepFileLine);

            // Only the date prefix of each blob name counts here; a name that does not start with
            // a yyyyMMdd date makes _GetFileDate throw.
            var depFiles = _storageServer.GetBlobs(uniqueClientId.ToString()).OrderBy(s => s).Where(f => _GetFileDate(f) <= firstDep.BookDate);

            IList<string> depFilesOrderedByName = depFiles?.ToList();

            if (depFilesOrderedByName == null || depFilesOrderedByName.Count == 0)
            {
                return false;
            }

            if (depFilesOrderedByName?.Count > 1)
                return true; //there's an exception voiding mulitple files

            using (Stream stream = _storageServer.CreateDownloadStream(depFilesOrderedByName.First(), uniqueClientId.ToString()))
            using (StreamReader streamReader = new StreamReader(stream))
            {
                string firstFileLine;
                // An empty first line in the blob yields false instead of a comparison.
                return !string.IsNullOrEmpty(firstFileLine = streamReader.ReadLine()) ? firstFileLine.Equals(firstDepFileLine) : false;
            }
        }

        /// <summary>
        /// Derives the separator from the last stored line's cash register id. It returns null when
        /// there is no last line or the id matches the '/' form, returns '-' when the id matches
        /// the '-' form, and throws for any other id.
        /// </summary>
        public char? GetCashRegisterCountrySeparator(Guid uniqueClientId, string storeNumber, string terminalNumber)
        {

            if (IsEmpty(uniqueClientId))
                return null;

            string lastDepLine = ReadLastLine(uniqueClientId);

            if (string.IsNullOrEmpty(lastDepLine))
                return null;

            var lastReceiptLine = new ReceiptLine(lastDepLine);

            if (lastReceiptLine.CashRegisterId == TrustedFiscalModuleBase.GetUniqueCashRegisterId(storeNumber, terminalNumber, '/'))
                return null;

            if (lastReceiptLine.CashRegisterId != TrustedFiscalModuleBase.GetUniqueCashRegisterId(storeNumber, terminalNumber, '-'))
                throw new NotImplementedException("Other country separator than '-' and '/' not supported.");

            return '-';
        }

        /// <summary>
        /// Collects lines from each blob whose name date passes _GetIsInDateRange, in the order
        /// GetBlobs lists them. Reading a file stops at its first empty line, so anything after a
        /// blank line is not returned.
        /// </summary>
        public List<ReceiptLine> GetReceiptLinesByDate(Guid uniqueClientId, DateTime fromdate, DateTime tillDate)
        {
            List<ReceiptLine> depLines = new List<ReceiptLine>();

            List<string> depFiles = _storageServer.GetBlobs(uniqueClientId.ToString()).ToList();

            foreach (string depFile in depFiles.Where(w => _GetIsInDateRange(w, fromdate, tillDate)))
            {
                using (Stream stream = _storageServer.CreateDownloadStream(depFile, uniqueClientId.ToString()))
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    string line;
                    while (!string.IsNullOrEmpty(line = streamReader.ReadLine()))
                    {
                        depLines.Add(new ReceiptLine(line));
                    }
                }
            }

            return depLines;
        }

        /// <summary>
        /// Uses the same file selection and reading as GetReceiptLinesByDate, but keeps each raw
        /// text line beside its parsed form.
        /// </summary>
        public List<Tuple<ReceiptLine, string>> GetReceiptLinesInclRawByDate(Guid uniqueClientId, DateTime fromdate, DateTime tillDate)
        {
            List<Tuple<ReceiptLine, string>> depLines = new List<Tuple<ReceiptLine, string>>();

            List<string> depFiles = _storageServer.GetBlobs(uniqueClientId.ToString()).ToList();

            foreach (string depFile in depFiles.Where(w => _GetIsInDateRange(w, fromdate, tillDate)))
            {
                using (Stream stream = _storageServer.CreateDownloadStream(depFile, uniqueClientId.ToString()))
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    string line;
                    while (!string.IsNullOrEmpty(line = streamReader.ReadLine()))
                    {
                        depLines.Add(new Tuple<ReceiptLine, string>(new ReceiptLine(line), line));
                    }
                }
            }

            return depLines;
        }

        /// <summary>
        /// Empty means the metadata holds no last line; the blobs are not consulted.
        /// </summary>
        public bool IsEmpty(Guid uniqueClientId)
        {
            return string.IsNullOrEmpty(ReadLastLine(uniqueClientId));
        }

        public ReceiptLine ReadFirstReceiptLine(Guid uniqueClientId)
        {
            return _dataProvider.GetReceiptLine(uniqueClientId, DeptStoreLineType.First);
        }

        public ReceiptLine ReadFirstUnsignedReceiptLine(Guid uniqueClientId)
        {
            return _dataProvider.GetReceiptLine(uniqueClientId, DeptStoreLineType.FirstUnsigned);
        }

        public string ReadLastLine(Guid uniqueClientId)
        {
            return _dataProvider.GetLine(uniqueClientId, DeptStoreLineType.Last);
        }

        /// <summary>
        /// The stored last line goes through EvaluateDepLine, whose out values return the revenue
        /// sum to the caller and pass the flag into the new ReceiptLine.
        /// </summary>
        public ReceiptLine ReadLastReceiptLine(Guid uniqueClientId, out decimal actualRevenueSum)
        {
            string rawReceiptLine = DepStoreBase.EvaluateDepLine(ReadLastLine(uniqueClientId), out actualRevenueSum, out string receiptFlag);
            return new ReceiptLine(rawReceiptLine, receiptFlag, true);
        }

        public ReceiptLine ReadLastSignedReceiptline(Guid uniqueClientId)
        {
            return _dataProvider.GetReceiptLine(uniqueClientId, DeptStoreLineType.LastSigned);
        }

        /// <summary>
        /// Builds the stored form "compact DEP string|Base64 revenue sum|flag". The sum is rounded
        /// to two places with Math.Round's default banker's rounding, so 12.345 becomes 12.34. It
        /// is then written with the de-AT comma as "12,34" and turned into UTF-8 Base64 "MTIsMzQ=",
        /// which contains no '|'.
        /// </summary>
        public void StoreReceiptLine(Guid uniqueClientId, ReceiptLine receiptLine, decimal revenueSumCalculated, string receiptFlag = "")
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (receiptLine == null)
                throw new ArgumentNullException(nameof(receiptLine));

            string revenueSumBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(Math.Round(revenueSumCalculated, 2), new CultureInfo("de-AT"))));
            string compactReceiptLine = $"{receiptLine.ToCompactDepString()}|{revenueSumBase64}|{receiptFlag}";

            StoreReceiptLine(uniqueClientId, compactReceiptLine);
        }

        /// <summary>
        /// Expects the full stored form. Line breaks are removed first because each entry must
        /// occupy one line of the day's blob; a stray newline would split the entry in two on
        /// reading.
        /// </summary>
        public void StoreReceiptLine(Guid uniqueClientId, string norlezoDepLine)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(norlezoDepLine))
                throw new ArgumentNullException(nameof(norlezoDepLine));

            norlezoDepLine = norlezoDepLine.Replace("\n", "").Replace("\r", "");

            ReceiptLine receiptLine = new ReceiptLine(norlezoDepLine);

            // Unsigned lines are rejected before anything is written.
            if (string.IsNullOrEmpty(receiptLine.Signature))
                throw new ArgumentException("Receiptline was not signed.", nameof(receiptLine));

            // The blob is chosen by the line's own BookDate, not the current date, so the line is
            // appended to the file of the day it was booked on; Path.Combine puts the platform
            // separator after "dep".
            string bookName = Path.Combine("dep", $"{receiptLine.BookDate.ToString("yyyyMMdd")}.dep");

            // The blob append happens before the metadata update. If the append throws, the
            // metadata is untouched; if the metadata call fails, the line is already in the blob.
            using (Stream stream = _storageServer.CreateAppendStream(bookName, uniqueClientId.ToString()))
            using (StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8))
                streamWriter.WriteLine(norlezoDepLine);

            // SignatureValid decides whether the provider advances the last-signed line or records
            // a first unsigned one.
            _dataProvider.StoreReceiptLine(uniqueClientId, norlezoDepLine, receiptLine.SignatureValid);
        }

        /// <summary>
        /// File names carry only a date, read as midnight. A tillDate with any time of day still
        /// includes its own day's file, but a fromDate after midnight excludes its day: a fromDate
        /// of 10:00 on day D skips D's file.
        /// </summary>
        private bool _GetIsInDateRange(string fileName, DateTime fromDate, DateTime tillDate)
        {
            DateTimeOffset fileNameDate = _GetFileDate(fileName);
            if (fromDate == DateTime.MinValue) // if fromDate is DateTime.MinValue always load data from beginning
                return fileNameDate <= tillDate;
            else
                return fileNameDate >= fromDate && fileNameDate <= tillDate;
        }

        /// <summary>
        /// Parses the first eight characters of the name after its directory part as yyyyMMdd.
        /// "dep/yyyyMMdd.dep" gives that day at midnight with the local offset, since the text
        /// carries no offset.
        /// </summary>
        private DateTimeOffset _GetFileDate(string fileName)
        {
            return DateTimeOffset.ParseExact(Path.GetFileName(fileName).Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private string _ReadFirstLine(Guid uniqueClientId)
        {
            return _dataProvider.GetLine(uniqueClientId, DeptStoreLineType.First);
        }
    }
}
