/*
 * Keeps each client's DEP as text in the folder the constructor's delegate returns: the open file
 * dep.txt, plus archived copies named dep_{timestamp}.txt. Every public member goes through _Read
 * or _Append, or works on the files directly, under one shared lock. The parsing and formatting of
 * lines on a Stream is handed to the base class's stream overloads. Archive moves the open file
 * aside, so later appends start a new dep.txt. GetReceiptLinesByDate reads the archives and then
 * the open file as one sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    /// <summary>
    /// The local DEP: one file per client (dep.txt in the client's dep folder) with one DEP line
    /// (compact receipt|turnover counter|flag) per receipt; archived files are renamed with their
    /// archive time. The local counterpart of <see cref="CloudDepStore"/>.
    /// </summary>
    public class FileDepStore : DepStoreBase, IDepStore
    {
        /// <summary>
        /// Static, so every instance and every client shares one lock, and all file access in the
        /// process runs one call at a time.
        /// </summary>
        private static readonly object _fileLock = new object();
        private readonly Func<Guid, string> _clientDirectory;

        /// <param name="clientDirectory">The dep folder of a client.</param>
        public FileDepStore(Func<Guid, string> clientDirectory)
        {
            _clientDirectory = clientDirectory ?? throw new ArgumentNullException(nameof(clientDirectory));
        }

        public ReceiptLine ReadFirstReceiptLine(Guid uniqueClientId)
        {
            return _Read(uniqueClientId, stream => ReadFirstReceiptLine(stream));
        }

        public ReceiptLine ReadLastReceiptLine(Guid uniqueClientId, out decimal actualRevenueSum)
        {
            decimal revenue = 0;
            // An out parameter cannot be captured by a lambda, so the sum goes through a local.
            // When the file is missing or empty, the reader is never called, the result is null
            // and actualRevenueSum stays 0.
            var receiptLine = _Read(uniqueClientId, stream => ReadLastReceiptLine(stream, out revenue));
            actualRevenueSum = revenue;
            return receiptLine;
        }

        public bool IsEmpty(Guid uniqueClientId)
        {
            var file = _GetFile(uniqueClientId);
            // A missing file and a zero-length file both count as empty, so a client that has
            // never stored a line reads as empty.
            return !File.Exists(file) || new FileInfo(file).Length == 0;
        }

        public bool ArchiveExists(Guid uniqueClientId)
        {
            // Only archived files match this pattern; dep.txt has no underscore and never matches.
            return Directory.GetFiles(_GetDirectory(uniqueClientId), "dep_*.txt").Any();
        }

        public void StoreReceiptLine(Guid uniqueClientId, string norlezoDepLine)
        {
            _Append(uniqueClientId, stream => StoreReceiptLine(stream, norlezoDepLine));
        }

        public void StoreReceiptLine(Guid uniqueClientId, ReceiptLine receiptLine, decimal revenueSumCalculated, string receiptFlag = "")
        {
            _Append(uniqueClientId, stream => StoreReceiptLine(stream, receiptLine, revenueSumCalculated, receiptFlag));
        }

        public ReceiptLine ReadLastSignedReceiptline(Guid uniqueClientId)
        {
            return _Read(uniqueClientId, stream => ReadLastSignedReceiptLine(stream));
        }

        public ReceiptLine ReadFirstUnsignedReceiptLine(Guid uniqueClientId)
        {
            return _Read(uniqueClientId, stream => ReadFirstUnsignedReceiptLine(stream));
        }

        public void Archive(Guid uniqueClientId)
        {
            lock (_fileLock)
            {
                if (!IsEmpty(uniqueClientId))
                {
                    // The timestamp runs from year to millisecond, so file names sort in time
                    // order, for example dep_20240101093000123.txt before
                    // dep_20240101100000000.txt. An empty or missing file is left in place and
                    // nothing is archived.
                    File.Move(_GetFile(uniqueClientId), Path.Combine(_GetDirectory(uniqueClientId), $"dep_{DateTime.Now:yyyyMMddHHmmssfff}.txt"));
                }
            }
        }

        public char? GetCashRegisterCountrySeparator(Guid uniqueClientId, string storeNumber, string terminalNumber)
        {
            return _Read(uniqueClientId, stream => GetCashRegisterCountrySeparator(stream, storeNumber, terminalNumber));
        }

        public string ReadLastLine(Guid uniqueClientId)
        {
            return _Read(uniqueClientId, stream => ReadLastLine(stream, 0));
        }

        /// <summary>
        /// The receipts booked between both dates (inclusive), archived files included, in order.
        /// </summary>
        public List<ReceiptLine> GetReceiptLinesByDate(Guid uniqueClientId, DateTime fromdate, DateTime tillDate)
        {
            var receiptLines = new List<ReceiptLine>();
            lock (_fileLock)
            {
                // Name order equals archive order because of the timestamp format. The open file
                // comes last, and Where(File.Exists) drops it when nothing has been stored since
                // the last archive.
                foreach (var file in Directory.GetFiles(_GetDirectory(uniqueClientId), "dep_*.txt").OrderBy(o => o).Append(_GetFile(uniqueClientId)).Where(File.Exists))
                {
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        receiptLines.AddRange(ReadReceiptLines(stream));
                    }
                }
            }

            // Every file is parsed in full before this filter runs; both bounds are inclusive.
            return receiptLines.Where(w => w.BookDate >= fromdate && w.BookDate <= tillDate).ToList();
        }

        private TResult _Read<TResult>(Guid uniqueClientId, Func<Stream, TResult> read)
        {
            lock (_fileLock)
            {
                if (IsEmpty(uniqueClientId))
                {
                    // For a ReceiptLine or char? result this returns null, and callers must handle
                    // it.
                    return default;
                }

                using (var stream = new FileStream(_GetFile(uniqueClientId), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return read(stream);
                }
            }
        }

        private void _Append(Guid uniqueClientId, Action<Stream> write)
        {
            lock (_fileLock)
            {
                // Append mode creates dep.txt when it is absent. FileShare.Read lets other readers
                // open the file while a line is written.
                using (var stream = new FileStream(_GetFile(uniqueClientId), FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    write(stream);
                }
            }
        }

        private string _GetDirectory(Guid uniqueClientId)
        {
            var directory = _clientDirectory(uniqueClientId);
            // Creates the folder on every lookup, so the path helpers and ArchiveExists never fail
            // on a new client.
            Directory.CreateDirectory(directory);
            return directory;
        }

        private string _GetFile(Guid uniqueClientId) => Path.Combine(_GetDirectory(uniqueClientId), "dep.txt");
    }
}
