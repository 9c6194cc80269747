/*
 * Shared base for the Spanish region helpers. It holds the client, credentials, logger and cloud
 * service, and the constructor picks where the receipt chaining trail lives: a local file or a
 * SQL-backed cloud store. The queue queries and credential updates go through
 * AuthorityCommunication, which this class never assigns, so a subclass has to set it before
 * calling them. The rest of the class moves legacy local XML files into a
 * LocalAuthorityCommunicationStorage. Queued files from the old "send" folder are re-queued.
 * Finished files at the top level and in four-digit year folders become zipped accepted archives
 * marked finished, and the originals are deleted once migrated.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using NorleZo.Cloud.AzureBlob.Common;
using NorleZo.Cloud.Shared.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Spain.Common
{
    /// <summary>
    /// Result holds the Verifactu identifier when the authority accepts a record and is empty when
    /// it rejects one, while Error holds the joined error lines. After a connection error, Result
    /// is computed locally and Error is null.
    /// </summary>
    internal class SpainAuthorityCommunicationResponse
    {
        public string Result { get; set; }
        
        public string Error { get; set; }
    }

    internal abstract class TrustedModuleRegionHelperBase : ITrustedModuleRegionHelper
    {
        /// <summary>
        /// Assigned only by CreateChainTrailStorage, as either a LocalChainingTrail or a
        /// CloudChainingTrail depending on the storage environment.
        /// </summary>
        protected IChainingTrailSpain ReceiptTrail;

        protected IFiscalCountryProperties CountryProperties;

        protected FiscalClient Client;

        protected string CloudApiKey;

        protected string CloudApiSecret;

        protected ILogger Logger;

        protected CloudService CloudService;

        /// <summary>
        /// Not set in this class, yet GetAuthorityCommunication, the queued and error queries and
        /// UpdateCloudCredentials all use it, so a subclass must assign it first.
        /// </summary>
        protected IAuthorityCommunication<SpainAuthorityCommunicationResponse> AuthorityCommunication;

        protected string UniqueCashRegisterId;
        protected IAuthorityCommunicationCountryImplementation<SpainAuthorityCommunicationResponse, object> AcCountrySpecificImplementation;

        /// <summary>
        /// Kept for subclasses, which receive the certificate through this delegate rather than
        /// holding it directly.
        /// </summary>
        protected readonly Func<string, X509Certificate2> GetExternalCertificate;

        /// <summary>
        /// Only SetConnectionErrorSimulation writes this flag. Because that method is virtual, a
        /// subclass can also forward the value to its communication implementation.
        /// </summary>
        internal bool SetTestConnectionError { get; set; }

        /// <summary>
        /// This property is read during the base constructor, through CreateChainTrailStorage,
        /// before any subclass constructor body runs. An override must therefore not depend on
        /// fields that the subclass sets in its own constructor.
        /// </summary>
        protected abstract string LocalSubpathName { get; }

        public TrustedModuleRegionHelperBase(IFiscalCountryProperties countryProperties, FiscalClient client, ILogger logger, CloudService cloudService, string cloudApiKey, string cloudApiSecret, string uniqueCashRegisterId, Func<string, X509Certificate2> getExternalCertificate, FiscalDataStorageProvider storageProvider, string clientStoragePath)
        {
            CountryProperties = countryProperties;
            Client = client;
            Logger = logger;
            CloudService = cloudService;
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
            UniqueCashRegisterId = uniqueCashRegisterId;
            GetExternalCertificate = getExternalCertificate;

            // This call comes last because the trail constructors receive Logger, Client,
            // CloudService and the credentials, all of which must already be set.
            CreateChainTrailStorage(clientStoragePath, storageProvider);
        }

        protected void CreateChainTrailStorage(string clientStoragePath, FiscalDataStorageProvider storageProvider)
        {
            switch (storageProvider.FiscalModuleEnvironment)
            {
                case FiscalModuleEnvironment.Local:
                    // For example, with clientStoragePath "C:\data" and LocalSubpathName "X", the
                    // trail file is "C:\data\X\receipt.trail". The subpath name is also passed to
                    // the trail itself.
                    this.ReceiptTrail = new LocalChainingTrail(this.Logger, new FileStreamProvider(System.IO.Path.Combine(clientStoragePath, LocalSubpathName, "receipt.trail"), true), LocalSubpathName, Client, CloudService, CloudApiKey, CloudApiSecret);
                    break;

                case FiscalModuleEnvironment.Cloud:
                    // CloudServers is keyed by the enum name of CloudServerName.CloudFiscalRS. A
                    // null dictionary and a missing key both fail here, before any SQL provider is
                    // created.
                    if (storageProvider.CloudServers == null ||
                        !storageProvider.CloudServers.ContainsKey(CloudServerName.CloudFiscalRS.ToString()))
                    {
                        throw new ArgumentNullException("Cloudserver for Permanent Storage not configured!");
                    }

                    if (string.IsNullOrEmpty(storageProvider.CloudDbConnectionString))
                    {
                        throw new ArgumentNullException("CloudDbConnectionString");
                    }
                    
                    // Both the cloud trail and this provider use the same connection string, which
                    // is checked just above to be non-empty.
                    var sqlStoreDataProvider = new SqlSpainStoreDataProvider(this.Logger, storageProvider.CloudDbConnectionString);

                    // Initialize cloud storage
                    this.ReceiptTrail = new CloudChainingTrail(this.Logger, this.Client.UniqueClientId, sqlStoreDataProvider, storageProvider.CloudServers[CloudServerName.CloudFiscalRS.ToString()]);
                    break;

                default:
                    // Any environment other than Local or Cloud stops construction of the helper.
                    throw new NotImplementedException("Only local/cloud environment implemented.");
            }
        }

        public IAuthorityCommunication<SpainAuthorityCommunicationResponse> GetAuthorityCommunication()
        {
            return AuthorityCommunication;
        }

        [Obsolete("This function is deprecated and will be removed in future versions. Please use GetQueuedDocumentIdentifiers instead.")]
        public IEnumerable<string> GetQueuedFiles()
        {
            // This returns the same keys as GetQueuedDocumentIdentifiers, with each Guid converted
            // to its default string form.
            return AuthorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Queued).Keys.Select(x => x.ToString());
        }
        
        public IEnumerable<Guid> GetQueuedDocumentIdentifiers()
        {
            return AuthorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Queued).Keys;
        }
        
        [Obsolete("This function is deprecated and will be removed in future versions. Please use GetErrorDocumentIdentifiers instead.")]
        public IEnumerable<string> GetErrorFiles()
        {
            return AuthorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Error).Keys.Select(x => x.ToString());
        }
        
        public IEnumerable<Guid> GetErrorDocumentIdentifiers()
        {
            return AuthorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Error).Keys;
        }

        public virtual void SetConnectionErrorSimulation(bool value)
        {
            SetTestConnectionError = value;
        }

        /// <summary>
        /// The trail and the communication object received the old key and secret when they were
        /// built, so the new values are pushed into both of them as well as into the fields.
        /// </summary>
        public void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            CloudApiKey = cloudApiKey;
            CloudApiSecret = cloudApiSecret;
            AuthorityCommunication.UpdateCloudCredentials(cloudApiKey, cloudApiSecret);
            ReceiptTrail.UpdateCloudCredentials(cloudApiKey, cloudApiSecret);
        }
        
        
        /// <summary>
        /// Does nothing for the cloud environment. Note that finished documents are migrated only
        /// when the old "send" folder still exists, and queued documents are moved before finished
        /// ones.
        /// </summary>
        protected void MigrateStorage(FiscalModuleEnvironment environment, IAuthorityCommunicationStorage communicationStorage, string clientStoragePath, string subPathName)
        {
            if (environment == FiscalModuleEnvironment.Local)
            {
                // Migration needs the local storage's queue, accepted-stream and cloud-upload
                // methods, so any other storage type is rejected.
                if (!(communicationStorage is LocalAuthorityCommunicationStorage localAuthorityCommunicationStorage))
                {
                    throw new Exception("Expected communication storage to be of type LocalAuthorityCommunicationStorage for local environment.");
                }
                
                if (Directory.Exists(GetOldStoragePath(clientStoragePath, subPathName)))
                {
                    MoveQueuedDocuments(localAuthorityCommunicationStorage, clientStoragePath, subPathName);
                    MoveFinishedDocuments(localAuthorityCommunicationStorage, clientStoragePath, subPathName);
                }
            }
        }
        
        /// <summary>
        /// For example, "C:\data" with subpath "X" gives "C:\data\X\send", the folder that held
        /// documents still waiting to be sent.
        /// </summary>
        private string GetOldStoragePath(string clientStoragePath, string subPathName)
        {
            return Path.Combine(clientStoragePath, subPathName, "send");
        }
        
        private void MoveQueuedDocuments(LocalAuthorityCommunicationStorage communicationStorage, string clientStoragePath, string subPathName)
        {
            var oldQueuePath = GetOldStoragePath(clientStoragePath, subPathName);

            // The listing is materialised before the loop because each migrated file is deleted
            // inside it.
            var queuedFiles = Directory.EnumerateFiles(oldQueuePath, "*.xml").ToList();

            foreach (var fileToMigrate in queuedFiles)
            {
                // Files whose third underscore-separated part is not a Guid are left in place.
                // This also keeps the folder from being removed below.
                var originalDocumentIdentifier = extractDocumentGuidFromLegacyFilename(fileToMigrate);
                if (!originalDocumentIdentifier.HasValue)
                {
                    continue;
                }
                
                var fileContent = File.ReadAllText(fileToMigrate);
                // The document keeps its original Guid in the new queue, and the legacy file is
                // deleted only after AddDocumentToQueue returns. If the call throws, the file
                // stays in place for another run.
                communicationStorage.AddDocumentToQueue(originalDocumentIdentifier.Value, new AuthorityCommunicationTransferData(fileContent));
                File.Delete(fileToMigrate);
            }
            
            // Remove queue folder if empty
            if (!Directory.EnumerateFileSystemEntries(oldQueuePath).Any())
            {
                // Only an empty folder is deleted, so skipped files and anything else inside keep
                // the folder.
                Directory.Delete(oldQueuePath);
            }
        }
        
        private void MoveFinishedDocuments(LocalAuthorityCommunicationStorage communicationStorage, string clientStoragePath, string subPathName)
        {
            var oldStoragePath = Path.Combine(clientStoragePath, subPathName);
            
            // Handle documents not organized in monthly folders
            foreach (var fileToMigrate in Directory.EnumerateFiles(oldStoragePath, "*.xml", SearchOption.TopDirectoryOnly))
            {
                if (MigrateFile(communicationStorage, fileToMigrate))
                {
                    DeleteFileIncludingSupportFiles(fileToMigrate);
                }
            }

            // Handle documents organized in monthly folders
            var yearFolders = Directory.EnumerateDirectories(oldStoragePath).ToList();
            foreach (var yearFolder in yearFolders)
            {
                var yearFolderName = Path.GetFileName(yearFolder);
                // Only folder names of exactly four digits, such as "2023", are scanned. Only the
                // files lying directly inside them are migrated.
                if (yearFolderName.Length != 4 || !int.TryParse(yearFolderName, out _))
                {
                    continue;
                }
                
                var files = Directory.EnumerateFiles(yearFolder, "*.xml", SearchOption.TopDirectoryOnly).ToList();
                foreach (var fileToMigrate in files)
                {
                    // The File.Exists check skips any listed file that no longer exists by the
                    // time the loop reaches it.
                    if (File.Exists(fileToMigrate) && MigrateFile(communicationStorage, fileToMigrate))
                    {
                        DeleteFileIncludingSupportFiles(fileToMigrate);
                    }
                }
                
                // Remove year folder if empty
                if (!Directory.EnumerateFileSystemEntries(yearFolder).Any())
                {
                    Directory.Delete(yearFolder);
                }
            }
        }
        
        /// <summary>
        /// Expects a name like "20230115103000_A_&lt;guid&gt;.xml". It deletes that file plus
        /// "20230115103000_A_&lt;guid&gt;_success.xml" and "..._error.xml" in the same folder.
        /// File.Delete does not throw when a sibling file is absent.
        /// </summary>
        private bool DeleteFileIncludingSupportFiles(string filePath)
        {
            var fileNameParts = Path.GetFileNameWithoutExtension(filePath).Split('_');
            if (fileNameParts.Length == 3 && Guid.TryParse(fileNameParts[2], out var originalDocumentIdentifier))
            {
                var originalSuccessFile = Path.Combine(Path.GetDirectoryName(filePath),
                    $"{fileNameParts[0]}_{fileNameParts[1]}_{fileNameParts[2]}_success.xml");
                var originalErrorFile = Path.Combine(Path.GetDirectoryName(filePath),
                    $"{fileNameParts[0]}_{fileNameParts[1]}_{fileNameParts[2]}_error.xml");
                
                File.Delete(filePath);
                File.Delete(originalSuccessFile);
                File.Delete(originalErrorFile);

                return true;
            }

            return false;
        }
        
        private bool MigrateFile(LocalAuthorityCommunicationStorage communicationStorage, string filePath)
        {
            var fileNameParts = Path.GetFileNameWithoutExtension(filePath).Split('_');
            // The filename must have exactly three parts with a Guid last. Otherwise nothing is
            // read or written, and false tells the caller to keep the file.
            if (fileNameParts.Length == 3 && Guid.TryParse(fileNameParts[2], out var originalDocumentIdentifier))
            {
                var fileContent = File.ReadAllText(filePath);

                var originalSuccessFile = Path.Combine(Path.GetDirectoryName(filePath),
                    $"{fileNameParts[0]}_{fileNameParts[1]}_{fileNameParts[2]}_success.xml");
                var originalErrorFile = Path.Combine(Path.GetDirectoryName(filePath),
                    $"{fileNameParts[0]}_{fileNameParts[1]}_{fileNameParts[2]}_error.xml");
                // An error file takes precedence over a success file. If neither exists, the
                // response content is null and the document still counts as accepted without an
                // error.
                var hasError =  File.Exists(originalErrorFile);
                var supportFileContent = hasError ? File.ReadAllText(originalErrorFile) :
                    File.Exists(originalSuccessFile) ? File.ReadAllText(originalSuccessFile) : null;
                
                // The first part of the name gives the document time, for example "20230115103000"
                // becomes 2023-01-15 10:30:00. If parsing fails, the current time is used instead.
                var entityDateTime =  DateTimeOffset.TryParseExact(fileNameParts[0], "yyyyMMddHHmmss", null, 
                    System.Globalization.DateTimeStyles.None, out var dateTime)
                    ? dateTime : DateTimeOffset.Now;

                // The archive gets a fresh Guid, while the answer inside it keeps the original
                // document Guid, so both identifiers stay linked.
                var newIdentifier = CreateAcceptedZip(communicationStorage, originalDocumentIdentifier, entityDateTime, fileContent, supportFileContent);
                communicationStorage.SetFinished(newIdentifier, new AuthorityFinalResponse()
                {
                    RawResponse = supportFileContent,
                    DocumentAnswers =
                    [
                        new AuthorityDocumentAnswer()
                        {
                            DocumentIdentifier = originalDocumentIdentifier,
                            HasError = hasError,
                            EntityDateTime = entityDateTime,
                            ResponseDetails = ""
                        }
                    ]
                });
                
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Writes a two-entry zip into the storage's accepted stream. For a document dated
        /// 2023-01-15 10:30:00, the first entry is "20230115103000000_&lt;guid&gt;.raw" and the
        /// second is "response.raw".
        /// </summary>
        private Guid CreateAcceptedZip(LocalAuthorityCommunicationStorage communicationStorage, Guid documentIdentifier, DateTimeOffset documentDate, string documentContent, string supportFileContent)
        {
            var newIdentifier = Guid.NewGuid();
            string cloudFilePath;

            using (var stream = communicationStorage.OpenAcceptedStream(newIdentifier, out cloudFilePath))
            using (var zipOutputStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(stream))
            {
                var entryNameSuffix = documentDate.ToString("yyyyMMddHHmmssfff");
                var entryNameGuid = documentIdentifier.ToString();
                var entryName = entryNameSuffix + "_" + entryNameGuid + ".raw";
                
                AddEntryToZipArchive(zipOutputStream, entryName, documentContent);

                var supportFileName = "response.raw";
                AddEntryToZipArchive(zipOutputStream, supportFileName, supportFileContent);
                // Finish writes the zip central directory. Without it, the archive would be
                // unreadable before the streams are disposed.
                zipOutputStream.Finish();
            }

            // The upload runs after both using blocks close, so the file at cloudFilePath is
            // complete when it is sent.
            communicationStorage.UploadFileToCloud(cloudFilePath, false);

            return newIdentifier;
        }
        
        private void AddEntryToZipArchive(ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipOutputStream, string entryName, string entryContent)
        {
            // StreamWriter encodes the text as UTF-8 without a byte order mark. A null
            // entryContent writes nothing, which produces an empty "response.raw" entry.
            using (var ms = new MemoryStream())
            using(var sw = new StreamWriter(ms))
            {
                sw.Write(entryContent);
                // Flush moves the buffered text into the memory stream. Without it, the rewind and
                // copy would find no bytes.
                sw.Flush();
                ms.Seek(0, SeekOrigin.Begin);

                var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(entryName);
                // The entry carries the migration time, not the document time that is encoded in
                // its name.
                entry.DateTime = DateTime.Now;
                zipOutputStream.PutNextEntry(entry);
                ms.CopyTo(zipOutputStream);
                zipOutputStream.CloseEntry();
            }
        }
        
        private Guid? extractDocumentGuidFromLegacyFilename(string filePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var fileNameParts = fileName.Split('_');
            // Unlike MigrateFile, this accepts three or more parts, so queued names with extra
            // suffixes are still migrated, as long as the third part is a Guid.
            if (fileNameParts.Length >= 3 && Guid.TryParse(fileNameParts[2], out var originalDocumentIdentifier))
            {
                return originalDocumentIdentifier;
            }

            return null;
        }

        public abstract FiscalResponse GetFiscalResponse();

        public abstract FiscalResponse GetFiscalResponse(string signature, string qrCode, List<DocumentTaxPosition> taxPositions, string errorDescription);

        /// <summary>
        /// Subclasses return validation errors for a document, and can vary them for reprints
        /// through the optional flag and reprint type.
        /// </summary>
        public abstract List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null);

        public abstract FiscalResponse StoreDocument(Document document, FiscalClientStatus fiscalClientStatus);
    }
}
