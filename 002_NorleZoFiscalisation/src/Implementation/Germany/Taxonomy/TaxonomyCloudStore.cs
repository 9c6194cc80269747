/*
 * Turns each taxonomy write into a local file and hands that file to CloudService for upload under
 * the CloudArchiveDE licence. JSON parts go through _Upload, which serializes with
 * Converter.Settings and picks a file name that is unique inside the client's temp upload
 * directory. TSE tar exports are copied from a caller's stream. Both paths build the file under
 * _lockFileName and only register it with AddNewFile once the lock is released.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.IO;
using System.Threading.Tasks;
using Cloud;
using Common.IO;
using Path = System.IO.Path;
using Common.Logging;
using Constants;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

/// <summary>
/// Mirrors the taxonomy data of a client to the cloud archive (licence CloudArchiveDE): every
/// write becomes a file in the client's upload folder that the cloud service sends. File names:
/// &lt;type&gt;_&lt;closing nr&gt;_&lt;kind&gt;_&lt;time&gt;.json, tar exports as in the cloud taxonomy store.
/// </summary>
public class TaxonomyCloudStore : LoggingBase
{
    /// <summary>
    /// Licence name sent with every AddNewFile call of this class.
    /// </summary>
    private const string ACCESS_LICENSE = "CloudArchiveDE";

    private readonly string _cloudApiKey;
    private readonly string _cloudApiSecret;
    private readonly TaxonomyCloudStoreConfiguration _configuration;
    private readonly CloudService _cloudService;
    /// <summary>
    /// One lock per store instance guards name selection and file writing for every client, so two
    /// threads cannot pick the same file name.
    /// </summary>
    private readonly object _lockFileName = new object();

    public TaxonomyCloudStore(ILogger logger, string cloudApiKey, string cloudApiSecret, TaxonomyCloudStoreConfiguration configuration, CloudService cloudService)
        : base(logger, nameof(TaxonomyCloudStore))
    {
        if (string.IsNullOrEmpty(cloudApiKey)) throw new ArgumentNullException(nameof(cloudApiKey));
        if (string.IsNullOrEmpty(cloudApiSecret)) throw new ArgumentNullException(nameof(cloudApiSecret));
        _cloudApiKey = cloudApiKey;
        _cloudApiSecret = cloudApiSecret;
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        _cloudService = cloudService ?? throw new ArgumentNullException(nameof(cloudService));
    }

    public void StoreTransaction(Guid uniqueClientId, int cashPointClosingNr, Transaction transaction)
    {
        // A transaction's kind embeds its head number, e.g. head number 17 gives "Transaction17",
        // so files of different transactions have different names.
        _Upload(uniqueClientId, cashPointClosingNr, "Transaction" + transaction.Head.Number, transaction);
    }

    public void StoreCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingHead header)
    {
        _Upload(uniqueClientId, cashPointClosingNr, "Head", header);
    }

    public void StoreCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingSecurity security)
    {
        _Upload(uniqueClientId, cashPointClosingNr, "Security", security);
    }

    public void StoreCashPointClosing(Guid uniqueClientId, CashPointClosing cashPointClosing)
    {
        // The closing's Number is cast to int to match the int closing number used in the file
        // name.
        _Upload(uniqueClientId, (int)cashPointClosing.Number, "CashpointClosing", cashPointClosing);
    }

    /// <summary>
    /// Tells the archive that the open closing is finished (its parts may be dropped).
    /// </summary>
    public void CleanCashPointClosing(Guid uniqueClientId, int cashPointClosingNr)
    {
        // The payload is an anonymous object that serializes to a single field, e.g.
        // {"cash_point_closing":5} for closing 5.
        _Upload(uniqueClientId, cashPointClosingNr, "Clean", new { cash_point_closing = cashPointClosingNr });
    }

    public void StoreTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, Stream stream, string tseImplementationType, string tseImplementationVersion)
    {
        // The name carries only the day ("yyyyMMdd"), so a second export for the same closing,
        // serial, implementation and day gets the same name. An empty or null implementation type
        // becomes "undefined" and a null version becomes an empty string.
        var blobName = string.Format(CloudStoreConstants.FS_TSE_TAR_FILE_NAME_FORMAT, "U", cashPointClosingNr, tseSerial, DateTimeOffset.Now.ToString("yyyyMMdd"),
            string.IsNullOrEmpty(tseImplementationType) ? "undefined" : tseImplementationType, tseImplementationVersion ?? string.Empty, TaxonomyStoreConstants.FS_FILE_EXTENSION_TAR);
        string filePath;
        lock (_lockFileName)
        {
            filePath = Path.Combine(_cloudService.GetLocalClientTempUploadDirectory(uniqueClientId), blobName);
            // The source is rewound first, so the caller's stream must be seekable and is copied
            // in full whatever its current position.
            stream.Seek(0, SeekOrigin.Begin);
            // FileMode.Create overwrites an existing file of the same name rather than failing.
            using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
            stream.CopyTo(fileStream);
        }

        // Runs outside the lock, so a slow registration does not block other writers.
        _cloudService.AddNewFile(uniqueClientId, _cloudApiKey, _cloudApiSecret, ACCESS_LICENSE, filePath);
    }

    private void _Upload(Guid uniqueClientId, int cashPointClosingNr, string kind, object value)
    {
        string filePath;
        lock (_lockFileName)
        {
            var directory = _cloudService.GetLocalClientTempUploadDirectory(uniqueClientId);
            // The timestamp has millisecond resolution; when a file with that name already exists,
            // the loop waits 1 ms and builds the name again, so each write gets its own file.
            while (true)
            {
                var fileName = string.Format(CloudStoreConstants.FS_TRANSACTION_FILE_NAME_FORMAT, "A", cashPointClosingNr, kind, DateTime.Now.ToString("yyyyMMddHHmmssfff"), CloudStoreConstants.FS_FILE_EXTENSION);
                filePath = Path.Combine(directory, fileName);
                if (!File.Exists(filePath))
                {
                    break;
                }

                Task.Delay(1).Wait();
            }

            // The file is written while the lock is still held, so the name checked above cannot
            // be taken by another thread before it exists on disk.
            FileOperation.WriteAllTextWithoutBuffering(filePath, JsonConvert.SerializeObject(value, Converter.Settings));
        }

        _cloudService.AddNewFile(uniqueClientId, _cloudApiKey, _cloudApiSecret, ACCESS_LICENSE, filePath);
    }
}
