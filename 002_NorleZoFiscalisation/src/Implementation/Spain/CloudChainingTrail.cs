/*
 * Keeps the chaining trail in cloud blob storage, with one blob per record and a SQL index row per
 * blob. Push checks the record, makes sure its time is not earlier than the last stored record,
 * uploads the blob, and only then inserts the index row. FetchLast reads the newest index row for
 * this terminal and downloads and parses the blob it names. Every Push therefore downloads the
 * previous blob before uploading its own. Blobs and index rows are kept apart per terminal by the
 * client id given to the constructor.
 */
using System.ComponentModel.DataAnnotations; 
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Spain.TicketBai;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    using System.Text;
    using Storage;

    using System;
    using System.IO;
    using System.IO.Compression;

    using NorleZo.Common;
    using NorleZo.Cloud.AzureBlob;
    using NorleZo.Cloud.Shared;
    using Fiscalisation.Cloud;
    using Fiscalisation.Configuration;

    public class CloudChainingTrail : IChainingTrailSpain
    {
        public const string BlobFolder = "chainingTrail";

        private readonly ILogger _logger;
        private readonly ISpainStoreDataProvider _dataProvider;
        private readonly ICloudServer _storageServer;
        private readonly Guid _uniqueClientId;

        /// <summary>
        /// All dependencies are required, and an empty client id is rejected. The id selects the
        /// index rows and is passed as the second argument on every blob download and upload.
        /// </summary>
        public CloudChainingTrail(ILogger logger, Guid uniqueClientId, ISpainStoreDataProvider spainStoreDataProvider, ICloudServer spainStoreCloudServer)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dataProvider = spainStoreDataProvider ?? throw new ArgumentNullException(nameof(spainStoreDataProvider));
            _storageServer = spainStoreCloudServer ?? throw new ArgumentNullException(nameof(spainStoreCloudServer));
            if (uniqueClientId == Guid.Empty) throw new ArgumentNullException(nameof(uniqueClientId));
            _uniqueClientId = uniqueClientId;
        }

        /// <summary>
        /// Returns null when the terminal has no index row yet. Otherwise it returns the record
        /// parsed from the blob named by the row with the highest ChainingTrailId.
        /// </summary>
        public ChainingTrailRecord FetchLast()
        {
            var item = _dataProvider.GetLastChainTrailRecord(_uniqueClientId);
            if (item != null)
            {
                using (var reader = new StreamReader(_storageServer.CreateDownloadStream(item.BlobFileName, _uniqueClientId.ToString())))
                {
                    // Trim removes the line break that Push writes after the content. Disposing
                    // the reader also closes the download stream.
                    var trailString = reader.ReadToEnd().Trim();

                    return StorageRecord.ResolveDataStorageRecord<ChainingTrailRecord>(trailString, false, false, true);
                }
            }

            return null;
        }

        /// <summary>
        /// Throws ArgumentNullException, ArgumentException or ValidationException before anything
        /// is written, so a rejected record leaves neither a blob nor an index row.
        /// </summary>
        public void Push(ChainingTrailRecord record)
        {
            if (record == null) throw new ArgumentNullException(nameof(record));
            if (record.RecordDateTime == DateTime.MinValue) throw new ArgumentException($"{nameof(record.RecordDateTime)} property of record must be set.");
            if (string.IsNullOrEmpty(record.Data)) throw new ArgumentException($"{nameof(record.Data)} property of record is null or string.Empty.");

            var Algorithm = record.Algorithm();
            string exceptionMessage;
            if (!ValidateRecord(record, out exceptionMessage))
            {
                throw new ValidationException(exceptionMessage);
            }

            // The blob name comes from the record time to the millisecond plus a unique suffix,
            // e.g. 2024-03-05 14:07:09.123 gives chainingTrail/20240305140709123_<guid>.dat; two
            // records in the same millisecond get different names.
            var blobFileName = $"{BlobFolder}/{record.RecordDateTime:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.dat";

            var chainingTrailModel = new ChainingTrailModel()
            {
                TerminalId = _uniqueClientId,
                BlobFileName = blobFileName
            };

            // The blob holds the same 17-digit timestamp as its name, then a dot, then record.Data
            // as UTF-8 bytes in URL-safe Base64, all on one line.
            StringBuilder sb = new StringBuilder();
            sb.Append($"{record.RecordDateTime:yyyyMMddHHmmssfff}.");
            sb.Append($"{Base64UrlEncode.ToBase64UrlString(Encoding.UTF8.GetBytes(record.Data))}");

            // Write to blob
            using (var stream = _storageServer.CreateUploadStream(blobFileName, _uniqueClientId.ToString()))
            using (var sw = new StreamWriter(stream))
            {
                sw.WriteLine(sb.ToString());

                sw.Flush();
            }

            // The index row is written after the blob, so FetchLast only points at a blob that
            // was uploaded.
            _dataProvider.InsertChainTrailRecord(chainingTrailModel);
        }

        public void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
        }

        /// <summary>
        /// A record whose time equals the last stored time is accepted, because only a strictly
        /// earlier time fails. The message formats times to whole seconds, so two times within the
        /// same second can look equal in it.
        /// </summary>
        protected bool ValidateRecord(ChainingTrailRecord record, out string exceptionMessage)
        {
            if (record == null)
            {
                exceptionMessage = "Record is null.";
                return false;
            }

            var last = FetchLast();
            if (last != null)
            {
                if (last.RecordDateTime > record.RecordDateTime)
                {
                    exceptionMessage = $"DateTime of new record '{record.RecordDateTime:yyyyMMddHHmmss}' is smaller than DateTime of last stored record '{last.RecordDateTime:yyyyMMddHHmmss}'.";
                    return false;
                }
            }
            exceptionMessage = "";
            return true;
        }
    }
}
