/*
 * Keeps an electronic journal of receipt texts as one text file per day in an "ECJ" folder under
 * the client base path, and reads those day files back filtered by a date range. The factory
 * builds the storage only for the local module environment. A write first appends the receipt to
 * today's file. When a cloud service and both API credentials are given, it also writes that
 * receipt alone to a separate temp upload file and passes it to the cloud service, which requires
 * a client license whose name starts with "CloudArchive".
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using NorleZo.Common.Licensing;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.EcjStorage
{
    internal class EcjStorageFactory
    {
        public static IEcjStorage CreateEcjStorage(ILogger logger, Guid uniqueClientId, string storageBasePath, FiscalModuleEnvironment moduleEnvironment)
        {
            switch (moduleEnvironment)
            {
                case FiscalModuleEnvironment.Local: return new LocalEcjStorage(uniqueClientId, storageBasePath, logger);
                // Any environment other than Local throws instead of returning null, so callers
                // get no storage object for it.
                default: throw new NotSupportedException($"Unsupported fiscal module environment: {moduleEnvironment}");
            }
        }
    }

    #region Local ECJ

    internal class LocalEcjStorage : IEcjStorage
    {
        readonly string _clientBasePath;
        readonly ILogger _logger;
        readonly Guid _uniqueClientId;


        public LocalEcjStorage(Guid uniqueClientId, string clientBasePath, ILogger logger)
        {
            // An empty path is rejected here too, even though the exception type names only null.
            if (string.IsNullOrEmpty(clientBasePath)) throw new ArgumentNullException(nameof(clientBasePath));

            this._clientBasePath = clientBasePath;
            this._uniqueClientId = uniqueClientId;
            this._logger = logger;
        }


        public Dictionary<string, string> GetEcjFiles(DateTime? fromDate, DateTime? tillDate)
        {
            var resultFiles = new Dictionary<string, string>();
            var ecjPath = this._GetEcjPath();

            // A journal that has never been written yields an empty dictionary, not an exception.
            if (!Directory.Exists(ecjPath))
                return resultFiles;

            foreach (var file in Directory.GetFiles(ecjPath))
            {
                var fileName = Path.GetFileName(file);
                // Only names that parse exactly as yyyyMMdd once ".txt" is removed count as day
                // files; temp upload names or other files fall to the warning branch and are
                // skipped.
                if (DateTime.TryParseExact(fileName.Replace(".txt", ""), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var fileDate))
                {
                    // Both bounds are inclusive and compare dates only, ignoring time of day; a
                    // null bound leaves that side open.
                    if ((!fromDate.HasValue || fileDate.Date >= fromDate.Value.Date)
                        && (!tillDate.HasValue || fileDate.Date <= tillDate.Value.Date))
                    {
                        // The key is the bare file name, for example yyyyMMdd.txt, and the value
                        // is the whole file content.
                        resultFiles[fileName] = File.ReadAllText(file);
                    }
                }
                else
                {
                    _logger.LogWarning("File name is not in valid format for ECJ file: \"{FileName}\"", fileName);
                }
            }

            return resultFiles;
        }

        public void WriteEcjFile(string receiptText, CloudService cloudService, Guid licenseConsumerId, string licenseKey, string cloudApiKey, string cloudApiSecret)
        {
            string ecjPath = _GetEcjPath();
            if (!System.IO.Directory.Exists(ecjPath)) System.IO.Directory.CreateDirectory(ecjPath);

            // The day file name uses the local date, so receipts written after midnight start a
            // new file.
            string ecjFileToUse = System.IO.Path.Combine(ecjPath, $"{DateTimeOffset.Now.ToString("yyyyMMdd")}.txt");
            string tempEcjFileName = $"U_{DateTimeOffset.Now.ToString("yyyyMMdd_HHmmssfffff")}.txt.ECJ"; // "U_{YearMonthDay}_{Hours}{Minutes}{Seconds}{FractionOfSecond}.txt.ECJ" //

            // writing ECJ file //
            if (System.IO.File.Exists(ecjFileToUse)) System.IO.File.AppendAllText(ecjFileToUse, $"{receiptText}{Environment.NewLine}");
            else NorleZo.Common.IO.FileOperation.WriteAllTextWithoutBuffering(ecjFileToUse, $"{receiptText}{Environment.NewLine}");

            // storing ECJ file to cloud //
            if (cloudService != null && !string.IsNullOrEmpty(cloudApiKey) && !string.IsNullOrEmpty(cloudApiSecret)) // client uses cloud, so we have to add the new document to cloud //
            {
                // create temporary ECJ file in cloud temp path to have a separate upload //
                string cloudTempPath = cloudService.GetLocalClientTempUploadDirectory(_uniqueClientId);
                string cloudTempEcjFile = System.IO.Path.Combine(cloudTempPath, tempEcjFileName);
                // Unlike the day file, the upload file holds only this receipt, with no trailing
                // newline.
                NorleZo.Common.IO.FileOperation.WriteAllTextWithoutBuffering(cloudTempEcjFile, receiptText);

                // store new document in cloud //
                string accessLicense = _GetCloudArchiveLicense(licenseConsumerId, licenseKey);
                // check for available license //
                if (!string.IsNullOrEmpty(accessLicense))
                {
                    cloudService.AddNewFile(_uniqueClientId, cloudApiKey, cloudApiSecret, accessLicense, cloudTempEcjFile);
                }
                else
                {
                    // The local day file already holds the receipt at this point, so a failed
                    // license check still leaves it journaled locally.
                    _logger.LogError("Could not find access license for cloud archive, ECJ file will not be uploaded to cloud.");
                    throw new System.Security.SecurityException($"Client has not the right to store data in cloud (Check configuration and/or updateClient)!");
                }
            }
        }

        string _GetEcjPath() => Path.Combine(this._clientBasePath, "ECJ");

        string _GetCloudArchiveLicense(Guid licenseConsumerId, string licenseKey)
        {
            // A null license list gives null, which makes the write above throw.
            var licenses = NorleZo.Common.Licensing.ClientLicensing.GetClientLicenseAccessLicenses(_uniqueClientId, licenseConsumerId, licenseKey);
            if (licenses == null) return null; // no licenses available
            else return licenses.FirstOrDefault(w => w.StartsWith("CloudArchive"));
        }
    }

    #endregion
}
