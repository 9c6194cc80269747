/*
 * Keeps an append-only log of timestamped records, one text line per record, in a stream supplied
 * by an IStreamProvider. Push checks a record, turns it into a line and appends it. The Fetch
 * methods read lines back and turn them into records through
 * StorageRecord.ResolveDataStorageRecord, passing the same three format flags so that lines
 * written by Push can be parsed again. Every read and write runs under one static lock and opens a
 * fresh stream for that call. The last pushed record is cached so that FetchLast and the ordering
 * check do not have to reread the file.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Common.IO;

namespace NorleZo.Fiscalisation.Storage
{
    /// <summary>
    /// Derived storages fix the line layout through AlgorithmMandatory, SignatureMandatory and
    /// UrlEncode, and can add checks to ValidateRecord. The new() constraint lets TData be created
    /// when a line is parsed.
    /// </summary>
    public abstract class DataStorage<TData> where TData : StorageRecord, new()
    {
        #region private fields

        /// <summary>
        /// A static field in a generic class exists once per closed type. All instances with the
        /// same TData share this lock, even when they use different streams, while instances with
        /// different TData do not block each other.
        /// </summary>
        private static readonly object _fileLock = new object();

        private IStreamProvider _streamProvider;

        /// <summary>
        /// Only Push sets this field. Once it is set, FetchLast returns it without reading the
        /// stream. Each instance keeps its own copy, so a push through another instance over the
        /// same file is not reflected here.
        /// </summary>
        private TData _lastRecord;

        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        #endregion

        #region public properties

        /// <summary>
        /// When true, Push rejects a record older than the last stored one. This keeps file order
        /// equal to time order, which FetchByDate and FetchAllAfter depend on when they stop or
        /// skip by comparing timestamp prefixes.
        /// </summary>
        public virtual bool EnsureRecordDateTimeAscending => true;

        public abstract bool AlgorithmMandatory { get; }

        public abstract bool SignatureMandatory { get; }

        public abstract bool UrlEncode { get; }

        #endregion

        #region constructor

        protected DataStorage(IStreamProvider streamProvider, Microsoft.Extensions.Logging.ILogger logger)
        {
            _streamProvider = streamProvider ?? throw new ArgumentNullException(nameof(streamProvider));
            _logger = logger;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns the exact line that was appended, without the newline. With algorithm and
        /// signature both mandatory, a record whose Data is "42" gives
        /// "&lt;yyyyMMddHHmmssfff&gt;.&lt;algorithm&gt;.NDI=.&lt;signature&gt;". Argument checks
        /// run before the lock is taken, and the ordering check runs inside it.
        /// </summary>
        public string Push(TData record)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            // DateTime.MinValue is the default value of the struct, so here it means the record's
            // time was never assigned.
            if (record.RecordDateTime == DateTime.MinValue)
            {
                throw new ArgumentException($"{nameof(record.RecordDateTime)} property of record must be set.");
            }

            if (string.IsNullOrEmpty(record.Data))
            {
                throw new ArgumentException($"{nameof(record.Data)} property of record is null or string.Empty.");
            }

            if (SignatureMandatory && string.IsNullOrEmpty(record.Signature))
            {
                throw new MissingFieldException($"{nameof(record.Signature)} must not be empty.");
            }

            var algorithm = record.Algorithm();

            if (AlgorithmMandatory && string.IsNullOrEmpty(algorithm))
            {
                throw new MissingFieldException($"{nameof(StorageRecord.Algorithm)} must not be empty.");
            }

            var builder = new StringBuilder();
            // The 17-digit timestamp with milliseconds is always the start of the line.
            // FetchByDate compares its first 8 characters and FetchAllAfter its first 17.
            builder.Append($"{record.RecordDateTime:yyyyMMddHHmmssfff}.");

            // The algorithm is written only when it is mandatory, never just because a value is
            // present. Otherwise parsing with the same flags would read the wrong fields.
            if (AlgorithmMandatory)
            {
                builder.Append(algorithm + ".");
            }

            if (UrlEncode)
            {
                builder.Append(Common.Base64UrlEncode.ToBase64UrlString(Encoding.UTF8.GetBytes(record.Data)));
            }
            else
            {
                // Standard Base64 of the UTF-8 bytes. For example, "42" becomes "NDI=". Base64
                // never contains '.', so the dot separators stay unambiguous.
                builder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(record.Data)));
            }

            if (SignatureMandatory)
            {
                builder.Append("." + record.Signature);
            }

            // The line is built before the lock is taken. Only the ordering check and the write
            // run while the lock is held.
            lock (_fileLock)
            {
                // Checked under the write lock, so no other push can append between the check
                // and the write.
                if (!ValidateRecord(record, out var exceptionMessage))
                {
                    throw new ValidationException(exceptionMessage);
                }

                using (var writeStream = GetWriteStream())
                {
                    // FileStreamProvider opens the file at offset 0. Without this seek, the new
                    // line would overwrite the start of the log.
                    writeStream.Seek(0, SeekOrigin.End); // sicherstellen dass wir am Ende der Datei schreiben

                    using (var streamWriter = new StreamWriter(writeStream))
                    {
                        string line = builder.ToString();

                        streamWriter.WriteLine(line);

                        // The cache is updated in the same locked section as the write, so the
                        // next ValidateRecord compares against this record.
                        _lastRecord = record;

                        streamWriter.Flush();

                        // The return runs inside both using blocks. The writer and the stream are
                        // therefore disposed after the line has been flushed.
                        return line;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached record when there is one, and lineNumber is then ignored. Otherwise
        /// it reads the last line. If that line starts with zero bytes, it logs a critical entry
        /// and walks backwards to a usable line. An empty stream yields null.
        /// </summary>
        public TData FetchLast(int lineNumber = 0)
        {
            string line;

            lock (_fileLock)
            {
                if (_lastRecord != null)
                {
                    return _lastRecord;
                }

                using (var readStream = GetReadStream())
                {
                    line = TextLineStream.ReadLastLine(readStream, lineNumber);

                    if (_CheckHasError(line))
                    {
                        _logger.LogCritical($"Invalid last line in audit log file.");

                        // The callback skips lines flagged by _CheckHasError and takes the first
                        // other line it receives as the result. Its return value tells
                        // ReadLinesBackwards which of the two happened.
                        TextLineStream.ReadLinesBackwards(readStream, delegate(string x)
                        {
                            if (_CheckHasError(x))
                            {
                                return false;
                            }

                            line = x;

                            return true;
                        });
                    }
                }
            }

            if (string.IsNullOrEmpty(line))
            {
                return default(TData);
            }

            return StorageRecord.ResolveDataStorageRecord<TData>(line, AlgorithmMandatory, SignatureMandatory, UrlEncode);
        }

        /// <summary>
        /// Always reads the stream, because only the last record is cached. An empty stream gives
        /// null.
        /// </summary>
        public TData FetchFirst()
        {
            string line;

            lock (_fileLock)
            {
                using (var readStream = GetReadStream())
                {
                    line = TextLineStream.ReadFirstLine(readStream);
                }
            }

            if (string.IsNullOrEmpty(line))
            {
                return default(TData);
            }

            return StorageRecord.ResolveDataStorageRecord<TData>(line, AlgorithmMandatory, SignatureMandatory, UrlEncode);
        }

        /// <summary>
        /// Works by day only. The first 8 characters (yyyyMMdd) are compared with both bounds, and
        /// both bounds are inclusive, so the time parts of fromDate and tillDate have no effect.
        /// For example, when both dates fall on the same day, every record of that day is returned.
        /// </summary>
        public List<TData> FetchByDate(DateTime fromDate, DateTime tillDate)
        {
            if (tillDate < fromDate)
            {
                throw new ArgumentOutOfRangeException(nameof(tillDate), "tillDate must be greater fromDate.");
            }

            if (!EnsureRecordDateTimeAscending)
            {
                throw new InvalidDataException("FetchByDate only allowed when EnsureRecordDateTimeAscending is set to true.");
            }

            List<TData> list = new List<TData>();
            lock (_fileLock)
            {
                using (Stream readStream = GetReadStream())
                {
                    readStream.Seek(0, SeekOrigin.Begin); // make sure we start at beginning of file on read

                    using (StreamReader streamReader = new StreamReader(readStream))
                    {
                        var fromDateString = fromDate.ToString("yyyyMMdd") ?? "";
                        var tillDateString = tillDate.ToString("yyyyMMdd") ?? "";

                        while (!streamReader.EndOfStream)
                        {
                            var line = streamReader.ReadLine();

                            // Lines that start with zero bytes are skipped before the empty-line
                            // check, so a damaged line does not end the scan. A truly empty line
                            // does end it.
                            if (_CheckHasError(line))
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(line))
                            {
                                break;
                            }

                            var compareString = line.Substring(0, 8);

                            // The file is in ascending order, so the first line after the till day
                            // means no later line can match.
                            if (compareString.CompareTo(tillDateString) > 0)
                            {
                                break;
                            }

                            if (compareString.CompareTo(fromDateString) < 0)
                            {
                                continue;
                            }

                            list.Add(StorageRecord.ResolveDataStorageRecord<TData>(line, AlgorithmMandatory, SignatureMandatory, UrlEncode));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// This is an iterator, so nothing runs when the method is called. The
        /// EnsureRecordDateTimeAscending check, the lock and the opened stream only take effect on
        /// the first MoveNext. The lock stays held until enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        public IEnumerable<TData> FetchAllAfter(DateTime fetchDate)
        {
            if (!EnsureRecordDateTimeAscending)
            {
                throw new InvalidDataException(
                    "FetchAllAfter only allowed when EnsureRecordDateTimeAscending is set to true.");
            }

            var searchPrefix = $"{fetchDate:yyyyMMddHHmmssfff)}";
            lock (_fileLock)
            {
                using (var readStream = GetReadStream())
                {
                    readStream.Seek(0, SeekOrigin.Begin); //Make sure we start at beginning of file on read

                    using (var streamReader = new StreamReader(readStream))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            var line = streamReader.ReadLine();

                            if (_CheckHasError(line))
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(line))
                            {
                                break;
                            }

                            // The timestamps are fixed-width digit strings, so comparing them as
                            // strings orders them by time.
                            var compareString = line.Substring(0, 17);

                            if (compareString.CompareTo(searchPrefix) <= 0)
                            {
                                continue;
                            }

                            yield return StorageRecord.ResolveDataStorageRecord<TData>(line, AlgorithmMandatory,
                                SignatureMandatory,
                                UrlEncode);
                        }
                    }
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Push calls this while holding _fileLock. FetchLast takes the same lock again, which
        /// works because Monitor locks are reentrant. A record with the same time as the last one
        /// passes, and only a strictly older one is rejected. On success the message is empty.
        /// </summary>
        protected virtual bool ValidateRecord(TData record, out string exceptionMessage)
        {
            if (record == null)
            {
                exceptionMessage = "Record is null.";
                return false;
            }

            if (EnsureRecordDateTimeAscending)
            {
                TData lastRecord = FetchLast();

                if (lastRecord != null
                    && lastRecord.RecordDateTime > record.RecordDateTime)
                {
                    exceptionMessage = $"DateTime of new record '{record.RecordDateTime:yyyyMMddHHmmss}' is smaller than DateTime of last stored record '{lastRecord.RecordDateTime:yyyyMMddHHmmss}'.";
                    return false;
                }
            }

            exceptionMessage = "";
            return true;
        }

        /// <summary>
        /// Wraps the provider's stream and throws if it is null or cannot be written. The caller
        /// owns the returned stream and must dispose it.
        /// </summary>
        protected Stream GetWriteStream()
        {
            Stream writeStream = _streamProvider.GetWriteStream();
            if (writeStream == null)
            {
                throw new NullReferenceException("Stream provider didn't return write stream");
            }

            if (!writeStream.CanWrite)
            {
                throw new ReadOnlyException("Stream is readonly");
            }

            return writeStream;
        }

        /// <summary>
        /// Same checks as GetWriteStream, for reading. Each call opens a new stream that the caller
        /// disposes.
        /// </summary>
        protected Stream GetReadStream()
        {
            Stream readStream = _streamProvider.GetReadStream();
            if (readStream == null)
            {
                throw new NullReferenceException("Stream provider didn't return read stream");
            }

            if (!readStream.CanRead)
            {
                throw new InvalidOperationException("Cannot read from read stream");
            }

            return readStream;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Flags a line whose first five UTF-8 bytes are all zero. Lines shorter than five bytes
        /// are never flagged: "abc" gives only three bytes, and SequenceEqual against the five-byte
        /// array is false.
        /// </summary>
        private bool _CheckHasError(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }

            byte[] zeroBytes = new byte[5];
            var lineBytes = Encoding.UTF8.GetBytes(line);

            if (lineBytes.Take(5).ToArray().SequenceEqual(zeroBytes))
            {
                _logger.LogWarning($"Invalid record line in file containing zero bytes.");
                return true;
            }

            return false;
        }

        #endregion
    }
}
