/*
 * Fiscal module for registers without fiscalisation. Document operations return placeholder
 * responses and store nothing, validation finds no errors, and the base class's cloud archive is
 * switched off. It also offers two manual cloud-archive operations. The upload packs at most one
 * DSFINVK export folder plus, when licensed, any number of backup folders into one zip in the
 * client's temp upload directory, enforces size and daily-count limits, and queues the zip on the
 * CloudService. The download fetches archives for a date range and unpacks each one into a
 * subfolder of the destination. _WriteUploadFolderToZip is the shared step that writes a file or
 * folder into the zip under a fixed prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
{
    public sealed class TrustedFiscalModuleNoFiscalisation : TrustedFiscalModuleImplementationBase<ClientConfigurationNoFiscalisation, RequiredAttribute, NoFiscalisationProperties>
    {
        #region constructor

        public TrustedFiscalModuleNoFiscalisation(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModuleNoFiscalisation), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {

        }
        #endregion

        #region public methods

        /// <summary>
        /// Status comes entirely from the base class's country-independent check.
        /// </summary>
        public override FiscalClientStatus FiscalClientStatus => GetCountryUnspecificFiscalClientStatus();

        public override FiscalResponse CancelDocument(Document document)
        {
            // The response has no receipt data: only the current Unix seconds and the cash
            // register id are filled in.
            return new FiscalResponse(FiscalCountry.NoFiscalisation, 0, "", null, DateTimeOffset.Now.ToUnixTimeSeconds(), "",
                GetUniqueCashRegisterId(), "", new Dictionary<string, string>(), null);
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return new FiscalResponse(FiscalCountry.NoFiscalisation, 0, "", null, DateTimeOffset.Now.ToUnixTimeSeconds(), "",
                GetUniqueCashRegisterId(), "", new Dictionary<string, string>(), null);
        }

        public override string GetUniqueCashRegisterId()
        {
            // The id is derived only from the client's store and terminal numbers, so it is the
            // same on every call for one client.
            return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
        }

        /// <summary>
        /// Returns null rather than a placeholder response, so callers of initialisation must
        /// handle null.
        /// </summary>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            return null;
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            return new FiscalResponse(FiscalCountry.NoFiscalisation, 0, "", null,
                DateTimeOffset.Now.ToUnixTimeSeconds(), "", GetUniqueCashRegisterId(), "",
                new Dictionary<string, string>(), null);
        }
        /// <summary>
        /// Creates a DSFinVK export zip and uploads this to cloud storage.
        /// https://www.bzst.de/SharedDocs/Downloads/DE/Service/Programmierschnittstellen/dsfinvk_kassen.pdf?__blob=publicationFile&v=4
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="EntityTooLargeException"></exception>
        /// <exception cref="LicenseException"></exception>
        /// <exception cref="CloudNotConnectedException"></exception>
        /// <exception cref="InvalidDataException"></exception>
        public void CloudArchiveUploadGermany(List<UploadInfo> uploadFolders)
        {
            // Both a null list and an empty list are reported as ArgumentNullException.
            if (uploadFolders == null || uploadFolders.Count <= 0) throw new ArgumentNullException(nameof(uploadFolders));

            var uploadFoldertype2Count = uploadFolders.Count(u => u.Type == UploadFolderType.Backup);
            // Export and normal folders share one slot. For example, one ExportDirectory plus one
            // Normal folder counts as 2 and is rejected below, while backup folders are unlimited.
            var uploadFoldertype01Count = uploadFolders.Count(u => u.Type == UploadFolderType.ExportDirectory || u.Type == UploadFolderType.Normal);

            if (uploadFoldertype01Count > 1)
                throw new ArgumentOutOfRangeException(nameof(uploadFolders), "Max one upload folder can be set to type 0 or 1");

            if (CloudService == null)
                throw new CloudNotConnectedException("Can't create upload because service isn't defined!");

            // A new CloudClient is built per call from the local storage path and the service's
            // proxy settings.
            var cloudClient = new CloudClient(_logger, GetClientStoragePath(), CloudService.ProxyConfiguration);

            var cloudArchiveBackupUploadAllowed = false;
            // A license is fetched only when backups are requested. With an empty token the
            // backups are skipped but any DSFINVK part is still uploaded.
            if (uploadFoldertype2Count > 0) //check license only for backup archive uploads.
            {
                try
                {
                    cloudClient.Authenticate(CloudApiKey, CloudApiSecret);
                    var licenseToken = cloudClient.RequestLicenseToken(Client.UniqueClientId, "CloudBackup");
                    cloudArchiveBackupUploadAllowed = !string.IsNullOrEmpty(licenseToken);
                    cloudClient.SignOut();
                }
                catch (Exception)
                {
                    // Any failure during authenticate, token request or sign-out surfaces as
                    // LicenseException.
                    throw new LicenseException("No license for upload CloudBackup found.");
                }

            }

            // The day count is taken before the archive is built. The tenth existing archive of
            // the day blocks further uploads unless the client is a test client.
            if (cloudClient.GetCurrentDayArchiveCount(CloudApiKey, CloudApiSecret, Client.UniqueClientId, "CloudArchiveDE") >= 10 && !Client.TestClient)
            {
                throw new Exception($"Maximum number of uploads  per day already reached {10}.");
            }

            var tmpDirectory = CloudService.GetLocalClientTempUploadDirectory(Client.UniqueClientId);

            var uploadFile = string.Format(Constants.CloudStoreConstants.FS_FILE_NAME_FORMAT, "U", DateTime.Now.ToString("yyyyMMddHHmmss"), DateTime.Now.ToString("yyyyMMdd"), "archive");

            var archiveFile = Path.Combine(tmpDirectory, uploadFile);

            long dsFinVkSizeInByte = 0;
            // Disposing the stream at the end of the using block closes the zip file before it is
            // queued.
            using (var zipOutputStream = new ZipOutputStream(File.Create(archiveFile)))
            {
                if (uploadFoldertype01Count >= 1)
                {
                    var uploadFolder = uploadFolders.First(u => u.Type == UploadFolderType.ExportDirectory || u.Type == UploadFolderType.Normal);
                    _WriteUploadFolderToZip(uploadFolder, zipOutputStream, true);
                    // This is the archive length written so far, so it includes zip overhead. A
                    // value above 0 is what later marks the DSFINVK part as present.
                    dsFinVkSizeInByte = zipOutputStream.Length;


                    // The limit is 200 KiB, so 204,801 bytes fails. Closing before the delete
                    // releases the file handle.
                    if (dsFinVkSizeInByte > 204800L)
                    {
                        zipOutputStream.Close();
                        File.Delete(archiveFile);
                        throw new EntityTooLargeException(
                                $"Max upload size of DSFINVK is {204800L} but export size is {dsFinVkSizeInByte}.");
                    }
                }

                if (cloudArchiveBackupUploadAllowed)
                {
                    foreach (var folder in uploadFolders.Where(u => u.Type == UploadFolderType.Backup))
                    {
                        _WriteUploadFolderToZip(folder, zipOutputStream, false);
                    }

                    // The DSFINVK share is subtracted so that only the backups count against the
                    // 10 MiB limit. For example, 150,000 bytes after the export and 9,000,000
                    // bytes after the backups leaves 8,850,000, which passes.
                    var uploadSizeInByte = zipOutputStream.Length; //dsfink + backup(s)

                    if (uploadSizeInByte - dsFinVkSizeInByte > 10485760L)
                    {
                        zipOutputStream.Close();
                        File.Delete(archiveFile);
                        throw new EntityTooLargeException(
                                $"Max upload size of one backup is {10485760L}  but export size is {uploadSizeInByte - dsFinVkSizeInByte}.");
                    }
                }


            }

            // The archive is uploaded if it has a DSFINVK part or licensed backups. A request with
            // only backups and an empty license token ends in deletion and InvalidDataException.
            if (dsFinVkSizeInByte > 0 || cloudArchiveBackupUploadAllowed)
            {
                // Wait blocks until the file has been handed to the cloud service.
                CloudService.AddNewFile(Client.UniqueClientId, CloudApiKey, CloudApiSecret, "CloudArchiveDE", archiveFile).Wait();
                return;
            }

            File.Delete(archiveFile);

            throw new InvalidDataException("No data found for export.");

        }

        /// <summary>
        /// Downloads a cloud archive between fromDate and tillDate to destinationFolder (caller has to ensure write access).
        /// https://www.bzst.de/SharedDocs/Downloads/DE/Service/Programmierschnittstellen/dsfinvk_kassen.pdf?__blob=publicationFile&v=4
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="DirectoryNotFoundException"></exception>
        public void CloudArchiveDownloadGermany(DateTime fromDate, DateTime tillDate, string destinationFolder)
        {
            if (string.IsNullOrEmpty(destinationFolder)) throw new ArgumentNullException(nameof(destinationFolder));

            // Appends a directory separator only to an existing directory path without a trailing one.
            if (!destinationFolder.EndsWith(Path.DirectorySeparatorChar) && Directory.Exists(destinationFolder) && (File.GetAttributes(destinationFolder) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                destinationFolder += Path.DirectorySeparatorChar;
            }

            // After the optional separator is appended, only an existing directory passes.
            if (!Directory.Exists(destinationFolder))
            {
                throw new DirectoryNotFoundException(nameof(destinationFolder));
            }

            if (fromDate > tillDate)
                throw new ArgumentOutOfRangeException("fromDate have to be equal or lower than tillDate!");

            // AddMonths clamps to the month end. From January 31 the limit is February 28 in a
            // non-leap year, so a tillDate of March 1 is rejected.
            if (fromDate.AddMonths(1) < tillDate)
                throw new ArgumentOutOfRangeException("The maximum download periode is 1 month.");

            if (!Directory.Exists(destinationFolder))
            {
                throw new DirectoryNotFoundException(destinationFolder);
            }

            var cloudClient = new CloudClient(_logger, GetClientStoragePath(), CloudService.ProxyConfiguration);

            var sasUrls = cloudClient.GetArchiveDownloadUrls(CloudApiKey, CloudApiSecret, Client.UniqueClientId, "CloudArchiveDE", fromDate, tillDate);

            // An empty result is an error rather than a silent no-op.
            if (sasUrls.Count <= 0)
                throw new FileNotFoundException("No archive files are found.");

            foreach (var sasUrl in sasUrls)
            {
                // Each archive is downloaded into the destination folder, then extracted.
                var destinationFile = cloudClient.DownloadWithSasUrl(sasUrl, destinationFolder);
                var unzipper = new ICSharpCode.SharpZipLib.Zip.FastZip();
                // Each archive is unpacked into a subfolder named after the downloaded file
                // without its extension. Existing files are always overwritten, and the entry
                // timestamps are restored.
                unzipper.ExtractZip(destinationFile, Path.Combine(destinationFolder, Path.GetFileNameWithoutExtension(destinationFile)), FastZip.Overwrite.Always, null, null, null, true);
                // Only the extracted contents remain in the destination.
                File.Delete(destinationFile);
            }
        }

        #endregion


        #region override base methods
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            return new List<DocumentValidationError>(); // nothing to validate on fiscalisation free implementation
        }

        protected override bool CloudArchiveEnabled(ClientConfigurationNoFiscalisation clientConfiguration)
        {
            // Returning false keeps the base class from archiving automatically; archives move
            // only through the two public methods.
            return false;
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return new FiscalResponse(FiscalCountry.NoFiscalisation, 0, "", null,
                DateTimeOffset.Now.ToUnixTimeSeconds(), "", GetUniqueCashRegisterId(), "", new Dictionary<string, string>(),
                null);
        }

        private static void _WriteUploadFolderToZip(UploadInfo uploadFolder, ZipOutputStream zipOutputStream, bool isDsFinVk)
        {
            List<string> allLocalFiles;
            // GetAttributes throws if Entity does not exist, before any entry of this folder is
            // written.
            var fileAttributes = File.GetAttributes(uploadFolder.Entity); //windows speific

            var isFolder = fileAttributes.HasFlag(FileAttributes.Directory);

            if (isFolder)
            {
                // Recursive decides whether files in subdirectories are included.
                allLocalFiles = Directory.GetFiles(uploadFolder.Entity, "*.*", uploadFolder.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList();
            }
            else
            {
                allLocalFiles = new List<string>() { uploadFolder.Entity };
            }

            // The entity's parent is stripped, so entry names keep the entity's own name. File
            // C:\exp\dsf\a\b.csv under entity C:\exp\dsf becomes DSFINVK/dsf/a/b.csv, or
            // Backup/<Container>/dsf/a/b.csv for a backup.
            var strippedFolder = Path.GetDirectoryName(uploadFolder.Entity);

            foreach (var localFile in allLocalFiles)
            {
                var info = new FileInfo(localFile);
                using (var file = File.OpenRead(localFile))
                {
                    var relativePath = localFile.Substring(strippedFolder.Length).TrimStart('\\').TrimStart('/');
                    if (isDsFinVk)
                    {
                        relativePath = Path.Combine("DSFINVK", relativePath);
                    }
                    else
                    {
                        relativePath = Path.Combine("Backup", uploadFolder.Container, relativePath);
                    }

                    // Zip entry names use forward slashes whatever the local separator is.
                    relativePath = relativePath.Replace("\\", "/");

                    // The entry records the file's creation time, not its last write time.
                    var entry = new ZipEntry(relativePath) { DateTime = info.CreationTime };
                    file.Seek(0, SeekOrigin.Begin);

                    zipOutputStream.PutNextEntry(entry);
                    // The file is streamed in 4 KiB chunks into the current entry, which is closed
                    // before the next file starts.
                    StreamUtils.Copy(file, zipOutputStream, new byte[4096]);
                    zipOutputStream.CloseEntry();
                }
            }
        }

        #endregion
    }
}
