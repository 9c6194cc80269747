/*
 * Queues journal data for cloud upload. Each item is written to its own new file in the client's
 * local temp upload directory, and that file is then registered with CloudService.AddNewFile under
 * "CloudArchiveAT". Single receipt lines get "A" file names and whole streams get "U" file names.
 * Both paths share one lock, so picking a free name and creating the file act as one step on this
 * instance, while the upload call runs outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Cloud;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class DepCloudStore : LoggingBase
    {
        /// <summary>
        /// The key and secret must be non-empty; both are passed unchanged with every upload.
        /// </summary>
        public DepCloudStore(ILogger logger, string accessKey, string accessSecret, CloudService cloudService) : base(logger, nameof(DepCloudStore))
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (cloudService == null)
                throw new ArgumentNullException(nameof(cloudService));

            if (string.IsNullOrEmpty(accessKey))
                throw new ArgumentOutOfRangeException(nameof(accessKey));

            if (string.IsNullOrEmpty(accessSecret))
                throw new ArgumentOutOfRangeException(nameof(accessSecret));

            _cloudService = cloudService;
            _cloudAccessKey = accessKey;
            _cloudAccessSecret = accessSecret;
        }

        private readonly CloudService _cloudService;
        private readonly string _cloudAccessKey;
        private readonly string _cloudAccessSecret;

        /// <summary>
        /// Covers the gap between _CreateNewFilePath's existence check and the file's creation; as
        /// an instance field, it only orders calls made on this object.
        /// </summary>
        private object lockFileName = new object();

        /// <summary>
        /// Writes one line in the "compact|Base64 revenue sum|flag" form with a trailing newline.
        /// As in the other stores, the sum is rounded to two places and written with the de-AT
        /// comma before encoding.
        /// </summary>
        public void StoreReceiptLine(Guid uniqueClientId, ReceiptLine receiptLine, decimal revenueSumCalculated, string receiptFlag = "")
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (receiptLine == null)
                throw new ArgumentNullException(nameof(receiptLine));

            if (string.IsNullOrEmpty(receiptLine.Signature))
                throw new ArgumentException("Receiptline was not signed.", nameof(receiptLine));

            string revenueSumBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(Math.Round(revenueSumCalculated, 2), new CultureInfo("de-AT"))));
            string filePath;

            lock (lockFileName)
            {
                filePath = _CreateNewFilePath(uniqueClientId, "dep");

                FileOperation.WriteAllTextWithoutBuffering(filePath, $"{receiptLine.ToCompactDepString()}|{revenueSumBase64}|{receiptFlag}{Environment.NewLine}");
            }

            _cloudService.AddNewFile(uniqueClientId, _cloudAccessKey, _cloudAccessSecret, "CloudArchiveAT", filePath);
        }

        /// <summary>
        /// Copies the caller's stream, from its current position, into a new "U" file.
        /// FileMode.CreateNew makes creation fail with an IOException instead of overwriting when
        /// the name is already taken.
        /// </summary>
        internal void StoreFile(Guid uniqueClientId, Stream fileStream)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (fileStream == null)
                throw new ArgumentNullException(nameof(fileStream));

            string filePath;

            lock (lockFileName)
            {
                filePath = _CreateNewFilePath(uniqueClientId, "dep", "U");

                using (FileStream fileStreamWriter = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    fileStream.CopyTo(fileStreamWriter);
            }

            _cloudService.AddNewFile(uniqueClientId, _cloudAccessKey, _cloudAccessSecret, "CloudArchiveAT", filePath);
        }

        private string _CreateNewFilePath(Guid uniqueClientId, string typeName, string uploadType = "")
        {
            string tempUploadDirectory = _cloudService.GetLocalClientTempUploadDirectory(uniqueClientId);
            if (string.IsNullOrEmpty(uploadType))
                uploadType = "A";

            // Names use local time, and "U" files are dated one day back, so a stream stored now
            // is named for the previous day.
            DateTime now = DateTime.Now;
            if (uploadType == "U")
                now = now.AddDays(-1);

            while (true)
            {
                string fileName = string.Format(
                    CloudStoreConstants.FS_FILE_NAME_FORMAT,
                    uploadType,
                    now.ToString("yyyyMMdd"),
                    now.ToString("HHmmssfff"),
                    typeName);

                string filePath = Path.Combine(tempUploadDirectory, fileName);
                if (!File.Exists(filePath))
                    return filePath;

                // On a name clash, it waits about a millisecond and rebuilds the name from a fresh
                // clock reading, because the HHmmssfff part changes only once a millisecond has
                // passed.
                Task.Delay(1).Wait();
                now = uploadType == "U" ? DateTime.Now.AddDays(-1) : DateTime.Now;
            }
        }
    }
}
