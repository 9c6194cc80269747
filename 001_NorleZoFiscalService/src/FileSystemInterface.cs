/*
 * Polls a folder for request files named by a 17-digit order number and a type, and handles them
 * one at a time in that order against the trusted fiscal module service. Each result goes into a
 * response subfolder as a .response or .error file, and the request is then moved to a processed
 * subfolder. A one-shot one-second timer and an interlocked busy flag keep passes from
 * overlapping: each pass stops the timer and restarts it when it ends. _ProcessInternal
 * deserializes each JSON payload, first applies any stored encrypted cloud connect credentials for
 * the client, and serializes the handler's result back as JSON.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common.IO;
using NorleZo.Common.Linq;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Receipts;
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorleZo.FiscalService
{
    /// <summary>
    /// The constructor sets up the subfolders and the timer. If the path directory does not exist,
    /// it only logs a warning and leaves the path, the subfolders and the timer unassigned.
    /// </summary>
    public class FileSystemInterface : IHostedService
    {
        /// <summary>
        /// Prefix of the key that encrypts persisted cloud connect files; the lowercased client id
        /// is appended, so each client's file has its own key.
        /// </summary>
        private const string CloudConnectPassword = "<cloud-connect-password-prefix>";

        private ILogger _logger;
        private TrustedFiscalModuleService _fiscalModuleService;
        /// <summary>
        /// One-shot timer that drives polling; it is first started in the finally block of a pass,
        /// so it fires only one second after a pass has ended.
        /// </summary>
        private readonly System.Timers.Timer _timer;
        /// <summary>
        /// Root folder scanned for .request files; the processed and response subfolders and the
        /// per-client .cloudConnect files also live under it.
        /// </summary>
        private readonly string _path;
        private string _processedPath;
        private string _responsePath;

        /// <summary>
        /// In the getter, CompareExchange(ref field, 1, 1) only replaces 1 with 1, so it reads the
        /// flag atomically without changing it. The setter flips 0 to 1 or 1 to 0, which lets other
        /// threads request a stop that the processing loop sees.
        /// </summary>
        private int _stopQueueProcessing = 0;
        /// <summary>
        /// Flaging the processing of the queue to stop
        /// </summary>
        public bool StopQueueProcessing { get => Interlocked.CompareExchange(ref _stopQueueProcessing, 1, 1) == 1; set { if (value) Interlocked.CompareExchange(ref _stopQueueProcessing, 1, 0); else Interlocked.CompareExchange(ref _stopQueueProcessing, 0, 1); } }

        /// <summary>
        /// 1 while a pass of _ProcessFiles runs. The pass claims it by compare-exchange from 0 to
        /// 1, and the private setter clears it in finally, so overlapping calls from the timer,
        /// StartAsync or StartQueueProcessing return at once.
        /// </summary>
        private int _queueProcessing = 0;
        /// <summary>
        /// Indicates that the queue is processing
        /// </summary>
        public bool QueueProcessing { get => Interlocked.CompareExchange(ref _queueProcessing, 1, 1) == 1; private set { if (value) Interlocked.CompareExchange(ref _queueProcessing, 1, 0); else Interlocked.CompareExchange(ref _queueProcessing, 0, 1); } }

        public FileSystemInterface(string path, ILogger logger, TrustedFiscalModuleService fiscalModuleService)
        {
            // A null or empty path throws, but a nonexistent one only makes the constructor return
            // before _path, the subfolders and the timer are assigned.
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _fiscalModuleService = fiscalModuleService ?? throw new ArgumentNullException(nameof(fiscalModuleService));
            if (!Directory.Exists(path))
            {
                _logger.LogWarning($"Directory '{path}' does not exist, file system interface disabled.");
                return;
            }
            _logger.LogInformation($"File system interface activated at path: '{path}'");
            _path = path;
            // CreateDirectory does nothing when the folder already exists, so restarting the
            // service on an existing tree is harmless.
            this._processedPath = Path.Combine(this._path, "processed");
            Directory.CreateDirectory(this._processedPath);
            this._responsePath = Path.Combine(this._path, "response");
            Directory.CreateDirectory(this._responsePath);
            _timer = new System.Timers.Timer();
            // With AutoReset false the timer fires once per Start call and leaves rescheduling to
            // _ProcessFiles.
            _timer.AutoReset = false;
            _timer.Interval = 1000;
            // Elapsed is raised on a thread-pool thread; each tick is a fresh _ProcessFiles call,
            // and the busy flag guards it.
            _timer.Elapsed += (sender, args) => _ProcessFiles();
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Starts the first pass on a thread-pool thread and returns immediately, so host
            // startup does not wait for the queue to drain.
            Task.Run(() => _ProcessFiles());
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Start queue processing asynchronously.
        /// </summary>
        public void StartQueueProcessing()
        {
            // Lets callers trigger a pass without waiting for the next timer tick; if a pass is
            // already running, the new call returns through the busy flag.
            Task.Run(() => _ProcessFiles());
        }

        private void _ProcessFiles()
        {
            // Atomically claims the busy flag; a concurrent caller sees 1 and leaves without
            // touching the timer.
            if (Interlocked.CompareExchange(ref _queueProcessing, 1, 0) != 0) return;
            // Stopping the timer keeps it from firing during the pass; finally restarts it.
            _timer.Stop();
            try
            {
                // After each batch the folder is listed again, so files added during the pass are
                // picked up before it ends. The loop exits when no request files remain or a stop
                // is requested.
                for (var filesToProcess = _GetFileList(); filesToProcess.Any() && !StopQueueProcessing; filesToProcess = _GetFileList())
                {
                    foreach (var file in filesToProcess)
                    {
                        if (StopQueueProcessing) break;
                        // The subfolders are recreated for each file in case they were removed
                        // while running, because the writes and moves below target them.
                        Directory.CreateDirectory(this._processedPath);
                        Directory.CreateDirectory(this._responsePath);
                        // Each IOException sleeps 100 ms and reruns the whole request, including
                        // the fiscal module call. retryCount goes 1, 2, 3, and at 3 the file is
                        // failed.
                        int retryCount = 0;
                        while (retryCount < 3 + 1)
                        {
                            // Only the document, initializeclient and auditlog handlers set this,
                            // and only after deserialization succeeds, so error audit logs are
                            // written only for those cases.
                            Guid? uniqueClientId = null;
                            try
                            {
                                string response;
                                // The type comes from the file name and is compared in lower case,
                                // so 00000000000000001.Document.request is handled as document.
                                switch (file.fileType.ToLower())
                                {
                                    case "document":
                                        // The id selector lets _ProcessInternal apply stored cloud
                                        // connect credentials for this client before the handler
                                        // runs.
                                        response = _ProcessInternal<Document>(file.filename, file.fileType, document =>
                                        {
                                            uniqueClientId = document.UniqueClientId;
                                            var tfm = _fiscalModuleService.GetTrustedFiscalModule(document.UniqueClientId);
                                            return tfm.StoreDocument(document);
                                        },
                                        document => document.UniqueClientId);
                                        break;
                                    case "validatedocument":
                                        // Unlike the other handlers, this one uses
                                        // _GetFiscalModule, so an unknown client raises
                                        // KeyNotFoundException. That is not an IOException, so it
                                        // gets an .error file without retries.
                                        response = _ProcessInternal<Document>(file.filename, file.fileType, document => _GetFiscalModule(document.UniqueClientId).ValidateDocument(document, false), document => document.UniqueClientId);
                                        break;
                                    case "createclient":
                                        // Management requests pass no id selector, so stored cloud
                                        // connect data is not applied for them; "OK" is serialized
                                        // as the JSON string "OK".
                                        response = _ProcessInternal<FiscalClient>(file.filename, file.fileType, client =>
                                        {
                                            _GetFiscalModuleManagement().CreateClient(client);
                                            return "OK";
                                        }, null);
                                        break;
                                    case "createclientbycloud":
                                        response = _ProcessInternal<CreateClientByCloudData>(file.filename, file.fileType, createClientCommand =>
                                        {
                                            return _GetFiscalModuleManagement().CreateClientByCloud(createClientCommand.CompanyIdentification, createClientCommand.StoreNumber, createClientCommand.TerminalNumber, createClientCommand.ApiKey, createClientCommand.ApiSecret);
                                        }, null);
                                        break;
                                    case "restoreclientbycloud":
                                        response = _ProcessInternal<CreateClientByCloudData>(file.filename, file.fileType, restorebyCloud =>
                                        {
                                            return _GetFiscalModuleManagement().RestoreClientByCloud(restorebyCloud.CompanyIdentification, restorebyCloud.StoreNumber, restorebyCloud.TerminalNumber, restorebyCloud.ApiKey, restorebyCloud.ApiSecret);
                                        }, null);
                                        break;
                                    case "getclientid":
                                        response = _ProcessInternal<GetClientData>(file.filename, file.fileType, getClient =>
                                        {
                                            // A missing client id yields an empty string, which is
                                            // written as a JSON empty string.
                                            return _GetFiscalModuleManagement().GetClientId(getClient.CompanyIdentification, getClient.StoreNumber, getClient.TerminalNumber)?.ToString() ?? string.Empty;
                                        }, null);
                                        break;
                                    case "initializeclient":
                                        response = _ProcessInternal<InitializeData>(file.filename, file.fileType, initializeData =>
                                        {
                                            uniqueClientId = initializeData.UniqueClientId;
                                            // The start document is built from the requested book
                                            // date and user and passed straight to
                                            // InitializeClient.
                                            var tfm = _fiscalModuleService.GetTrustedFiscalModule(initializeData.UniqueClientId);                                            
                                            return tfm.InitializeClient(tfm.GetStartDocument(initializeData.BookDate, initializeData.User));
                                        }, 
                                        initializeData => initializeData.UniqueClientId);
                                        break;
                                    case "cloudconnect":
                                        response = _ProcessInternal<CloudConnectData>(file.filename, file.fileType, cloudConnectData =>
                                        {
                                            // Credentials are persisted only when PersistDays has
                                            // a value. The JSON is encrypted with the prefix plus
                                            // the lowercased client id and written to
                                            // <clientId>.cloudConnect in the root folder, where
                                            // _ProcessInternal reads it back for later requests.
                                            if (cloudConnectData.PersistDays.HasValue)
                                            {
                                                var data = JsonConvert.SerializeObject(cloudConnectData);
                                                FileOperation.WriteAllTextWithoutBuffering(Path.Combine(_path, cloudConnectData.UniqueClientId + ".cloudConnect"), PasswordEncryption.EncryptString(data, CloudConnectPassword + cloudConnectData.UniqueClientId.ToString().ToLower(), ""));
                                            }
                                            // The module is requested with the API key and secret
                                            // so the service receives the cloud credentials; the
                                            // returned module is not used here.
                                            _fiscalModuleService.GetTrustedFiscalModule(cloudConnectData.UniqueClientId, cloudConnectData.ApiKey, cloudConnectData.ApiSecret);
                                            return "OK";
                                        }, 
                                        null);
                                        break;
                                    case "auditlog":
                                        response = _ProcessInternal<AuditLogEntry>(file.filename, file.fileType, auditLogEntry =>
                                        {
                                            uniqueClientId = auditLogEntry.UniqueClientId;
                                            var tfm = _fiscalModuleService.GetTrustedFiscalModule(auditLogEntry.UniqueClientId);                                            
                                            var last = tfm.GetLastAuditLogEntry();
                                            bool ignoreAsOldRecordIsPresent = default;
                                            // Keeps audit log times increasing. If the last stored
                                            // entry is later, the new entry is stamped one second
                                            // after it and its message notes the original time in
                                            // round-trip format; for example, last 10:00:05 and
                                            // incoming 10:00:02 gives 10:00:06. With no last entry
                                            // the lifted comparison is false and the time is kept.
                                            if (last?.RecordDateTime > auditLogEntry.RecordDateTime)
                                            {
                                                auditLogEntry.Message += $" (original record time: {auditLogEntry.RecordDateTime:O})";
                                                auditLogEntry.RecordDateTime = last.RecordDateTime.AddSeconds(1);
                                            }
                                            return tfm.AddAuditLog(auditLogEntry, false, out ignoreAsOldRecordIsPresent);
                                        },
                                        auditLog => auditLog.UniqueClientId);
                                        break;
                                    case "digitalreceipt":
                                        response = _ProcessInternal<DigitalReceiptData>(file.filename, file.fileType, digitalReceipt =>
                                        {
                                            // An empty PDF payload is rejected before the module
                                            // is fetched and produces an .error response without
                                            // retries.
                                            if (string.IsNullOrEmpty(digitalReceipt.PdfDataBase64))
                                                throw new InvalidOperationException("Pdf data string is empty.");
                                            var tfm = _fiscalModuleService.GetTrustedFiscalModule(digitalReceipt.UniqueClientId);
                                            // Invalid base64 throws FormatException and is handled
                                            // like any non-IO error; the stream is positioned at
                                            // its start before the upload.
                                            var stream = new MemoryStream(Convert.FromBase64String(digitalReceipt.PdfDataBase64));
                                            stream.Seek(0, SeekOrigin.Begin);
                                            return tfm.UploadDigitalReceipt(stream, digitalReceipt.ReceiptMetaData);
                                        },
                                        receiptData => receiptData.UniqueClientId);
                                        break;
                                    default:
                                        // Unknown types throw NotImplementedException, which the
                                        // general catch turns into an .error response and a move
                                        // to processed.
                                        throw new NotImplementedException($"File type '{file.fileType}' not supported.");
                                }
                                // The response name drops only the .request extension:
                                // 00000000000000001.document.request gives
                                // 00000000000000001.document.response.
                                FileOperation.WriteAllTextWithoutBuffering(Path.Combine(this._responsePath, Path.GetFileNameWithoutExtension(file.filename) + ".response"), response);
                                try
                                {
                                    // File.Move throws IOException when a file of that name
                                    // already sits in processed. In that case the request is
                                    // deleted instead, so the next listing does not pick it up
                                    // again.
                                    File.Move(file.filename, Path.Combine(this._processedPath, Path.GetFileName(file.filename)));
                                }
                                catch (IOException moveException)
                                {
                                    _logger.LogWarning(moveException, $"File cannot be moved '{file.filename}', will be deleted.");
                                    File.Delete(file.filename);
                                }
                                // A successful request leaves the retry loop.
                                break;
                            }
                            catch (IOException ioex)
                            {
                                _logger.LogWarning(ioex, $"Error processing file '{file.filename}'.");
                                Thread.Sleep(100);
                                retryCount++;
                                // On the third IOException the request is failed: an optional
                                // data-integrity audit log, then an .error file with the exception
                                // text, then a move or delete.
                                if (retryCount >= 3)
                                {
                                    _logger.LogError($"Error processing file '{file.filename}' more than 3 times. File will be moved to error queue.");
                                    if (uniqueClientId != null) _AddDataIntegrityAuditLogForFileError((Guid)uniqueClientId, $"AUTO: FilesystemInterface: Error processing file '{file.filename}' more than 3 times.");
                                    FileOperation.WriteAllTextWithoutBuffering(Path.Combine(this._responsePath, Path.GetFileNameWithoutExtension(file.filename) + ".error"), ioex.ToString());
                                    try
                                    {
                                        File.Move(file.filename, Path.Combine(this._processedPath, Path.GetFileName(file.filename)));
                                    }
                                    catch (IOException moveException)
                                    {
                                        _logger.LogWarning(moveException, $"File cannot be moved '{file.filename}', will be deleted.");
                                        File.Delete(file.filename);
                                    }
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any other exception fails the request at once, without retry,
                                // following the same pattern: .error file, optional audit log,
                                // then move or delete.
                                _logger.LogError(ex, $"Error processing file '{file.filename}'.");
                                FileOperation.WriteAllTextWithoutBuffering(Path.Combine(this._responsePath, Path.GetFileNameWithoutExtension(file.filename) + ".error"), ex.ToString());
                                if (uniqueClientId != null) _AddDataIntegrityAuditLogForFileError((Guid)uniqueClientId, $"AUTO: FilesystemInterface: Error processing file '{file.filename}'.");
                                try
                                {
                                    File.Move(file.filename, Path.Combine(this._processedPath, Path.GetFileName(file.filename)));
                                }
                                catch (IOException moveException)
                                {
                                    _logger.LogWarning(moveException, $"File cannot be moved '{file.filename}', will be deleted.");
                                    File.Delete(file.filename);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors that escape the per-file handling, such as a failing listing or
                // error-file write, end this pass; finally still clears the flag and restarts the
                // timer.
                _logger.LogError(exception, $"Files can't be processed.");
            }
            finally
            {
                // The flag is cleared before the timer restarts, so the next tick can claim it.
                QueueProcessing = false;
                _timer.Start();
            }
        }

        /// <summary>
        /// Writes a DataIntegrityError audit entry with the current local time and user AUTO. It
        /// skips unknown or decommissioned clients, and clients whose country does not require
        /// audit logs and which lack the AuditLog license. Exceptions are logged and swallowed, so
        /// a failing audit log cannot break the file loop's error handling.
        /// </summary>
        private void _AddDataIntegrityAuditLogForFileError(Guid uniqueClientId, string errorMessage)
        {
            try
            {
                var tfm = _fiscalModuleService.GetTrustedFiscalModule(uniqueClientId);
                if (tfm == null) return;
                if (tfm.FiscalClient.DecommissionedDate != null) return;
                if (tfm.GetFiscalCountryProperties().AuditLogMandatory == false && !(tfm.FiscalClient.HasAccessLicense("AuditLog"))) return;
                tfm.AddAuditLog(LogEntryType.DataIntegrityError, DateTime.Now, true, out _, errorMessage, user: new User("AUTO", "AUTO"));
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error writing data integrity audit log cause of not working document and auditlog storage.");
            }
        }

        /// <summary>
        /// Deserializes the file as TType, applies stored cloud connect credentials when
        /// getUniqueClientId is given, runs processFunction and returns its result as JSON. Errors
        /// are logged and rethrown, so an IOException from reading the file still reaches the retry
        /// logic in _ProcessFiles.
        /// </summary>
        private string _ProcessInternal<TType>(string filename, string type, Func<TType, object> processFunction, Func<TType, Guid> getUniqueClientId = null)
        {
            try
            {
                var item = JsonConvert.DeserializeObject<TType>(File.ReadAllText(filename));
                // A file holding the JSON literal null deserializes to null and is rejected here.
                if (item == null) throw new NullReferenceException($"Error parsing data of type '{type}'.");
                try
                {
                    // A failure while applying stored credentials is only logged; the request is
                    // still processed.
                    if (getUniqueClientId != null)
                    {
                        var uniqueClientId = getUniqueClientId(item);
                        if (File.Exists($"{Path.Combine(_path, $"{uniqueClientId}.cloudConnect")}"))
                        {
                            var encryptedCloudConnect = File.ReadAllText(Path.Combine(_path, $"{uniqueClientId}.cloudConnect"));
                            if (!string.IsNullOrEmpty(encryptedCloudConnect))
                            {
                                // Content that is not recognized as an encrypted password string
                                // is ignored.
                                if (PasswordEncryption.IsEncryptedPasswordString(encryptedCloudConnect))
                                {
                                    // The key must match the one used when writing: the prefix
                                    // plus the lowercased client id.
                                    var cloudConnectData = JsonConvert.DeserializeObject<CloudConnectData>(PasswordEncryption.DecryptPasswordString(encryptedCloudConnect, CloudConnectPassword + uniqueClientId.ToString().ToLower(), ""));
                                    if (cloudConnectData != null)
                                    {
                                        _fiscalModuleService.GetTrustedFiscalModule(cloudConnectData.UniqueClientId, cloudConnectData.ApiKey, cloudConnectData.ApiSecret);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error using stored cloudConnect data.");
                }

                // processFunction runs outside the inner try, so its exceptions reach the outer
                // catch and are rethrown.
                return JsonConvert.SerializeObject(processFunction(item));
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Error processing '{type}'.");
                throw;
            }
        }

        /// <summary>
        /// Like GetTrustedFiscalModule, but an unknown client throws KeyNotFoundException instead
        /// of returning null; the key and secret default to empty strings.
        /// </summary>
        private TrustedFiscalModule _GetFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "")
        {
            var tfm = _fiscalModuleService.GetTrustedFiscalModule(uniqueClientId, cloudApiKey, cloudApiSecret);
            if (tfm == null) throw new KeyNotFoundException($"Client with id '{ uniqueClientId }' not found.");
            return tfm;
        }

        private FiscalModuleManagement _GetFiscalModuleManagement()
        {
            // Builds a new management object on each call from the service's configuration
            // provider, status reporter and proxy configuration.
            return new FiscalModuleManagement(_logger, _fiscalModuleService.ConfigurationProvider, _fiscalModuleService.ClientStatusReporter, "", _fiscalModuleService.ProxyConfiguration);
        }

        private IEnumerable<(string filename, string order, string fileType)> _GetFileList()
        {
            // Requests are named <order>.<type>.request with exactly 17 order digits, for example
            // 00000000000000002.auditlog.request; the named groups yield order and type.
            var pattern = "(?<order>[0-9]{17,17})\\.(?<type>[^\\.]+)\\.request";

            var files = Directory.GetFiles(_path, "*.request", SearchOption.TopDirectoryOnly);
            // Sorting uses the order string. Because the width is fixed at 17 digits, string order
            // equals numeric order, so 00000000000000002 comes before 00000000000000010.
            return files.FilterByGroupValue(pattern, "order", "type").OrderBy(o => o.Item2);
        }

        /// <summary>
        /// Payload of initializeclient requests; BookDate and User are passed to GetStartDocument.
        /// </summary>
        public class InitializeData
        {
            public Guid UniqueClientId { get; set; }
            public DateTimeOffset? BookDate { get; set; }
            public User User { get; set; }
        }

        /// <summary>
        /// Payload of getclientid requests; it identifies a client by company, store number and
        /// terminal number.
        /// </summary>
        public class GetClientData
        {
            public CompanyIdentification CompanyIdentification { get; set; }
            public string StoreNumber { get; set; }
            public string TerminalNumber { get; set; }
        }

        /// <summary>
        /// Payload of createclientbycloud and restoreclientbycloud requests; it adds cloud API
        /// credentials.
        /// </summary>
        public class CreateClientByCloudData : GetClientData
        {
            public string ApiKey { get; set; }
            public string ApiSecret { get; set; }
        }

        /// <summary>
        /// Payload of cloudconnect requests, and also the content that is serialized, encrypted and
        /// stored in &lt;clientId&gt;.cloudConnect files.
        /// </summary>
        public class CloudConnectData
        {
            public Guid UniqueClientId { get; set; }
            public string ApiKey { get; set; }
            public string ApiSecret { get; set; }
            /// <summary>
            /// The code here only checks whether this has a value, which decides whether the
            /// credentials are written to disk.
            /// </summary>
            public int? PersistDays { get; set; }
        }

        /// <summary>
        /// Payload of digitalreceipt requests; PdfDataBase64 must be non-empty base64 of the PDF.
        /// </summary>
        public class DigitalReceiptData
        {
            public Guid UniqueClientId { get; set; }
            public ReceiptMetaData ReceiptMetaData { get; set; }
            public string PdfDataBase64 { get; set; }
        }
    }
}
