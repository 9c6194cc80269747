/*
 * Turns a folder into a request queue for the fiscal module service. Files with a 17-digit order
 * number, a type and the .request extension are read as JSON and dispatched by type to client,
 * document, audit log, cloud and receipt operations. Each is answered with a .response or .error
 * file under response and then moved to processed. The constructor enables this only when the
 * folder exists. _ProcessFiles owns the queue through _queueProcessing, drains it in order and
 * re-arms a one-shot timer, so scanning resumes one second after each pass. StopQueueProcessing
 * ends a pass early.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common.Linq;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Receipts;
using NorleZo.Fiscalisation.Provider;
using NorleZo.FiscalService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace NorleZo.Fiscalisation
{
	public class FileSystemInterface
	{
		public class InitializeData
		{
			public Guid UniqueClientId { get; set; }

			public DateTime? BookDate { get; set; }
		}

		public class GetClientData
		{
			public CompanyIdentification CompanyIdentification { get; set; }

			public string StoreNumber { get; set; }

			public string TerminalNumber { get; set; }
		}

		public class CreateClientByCloudData: GetClientData
		{
			public string ApiKey { get; set; }

			public string ApiSecret { get; set; }
		}

		public class CloudConnectData
		{
			public Guid UniqueClientId { get; set; }

			public string ApiKey { get; set; }

			public string ApiSecret { get; set; }

			/// <summary>
			/// Only whether this has a value is read here; when it is set, the cloudconnect request
			/// is persisted to an encrypted file.
			/// </summary>
			public int? PersistDays { get; set; }
		}

		public class DigitalReceiptData
		{
			public Guid UniqueClientId { get; set; }

			public ReceiptMetaData ReceiptMetaData { get; set; }

			public string PdfDataBase64 { get; set; }
		}

		private ILogger _logger;

		private TrustedFiscalModuleService _fiscalModuleService;

		private System.Timers.Timer _timer;

		private readonly string _path;

		private string _processedPath;

		private string _responsePath;

		/// <summary>
		/// These are 0 or 1 flags, read and written only through Interlocked, so the timer thread,
		/// the initial task and property callers all see one consistent value.
		/// </summary>
		private int _stopQueueProcessing;

		private int _queueProcessing;

		public bool StopQueueProcessing
		{
			get
			{
				// CompareExchange with equal comparand and value never changes the field, so it
				// serves as an atomic read that is true when the flag is 1.
				return Interlocked.CompareExchange(ref _stopQueueProcessing, 1, 1) == 1;
			}
			set
			{
				if (value)
				{
					Interlocked.CompareExchange(ref _stopQueueProcessing, 1, 0);
				}
				else
				{
					Interlocked.CompareExchange(ref _stopQueueProcessing, 0, 1);
				}
			}
		}

		public bool QueueProcessing
		{
			get
			{
				return Interlocked.CompareExchange(ref _queueProcessing, 1, 1) == 1;
			}
			private set
			{
				if (value)
				{
					Interlocked.CompareExchange(ref _queueProcessing, 1, 0);
				}
				else
				{
					Interlocked.CompareExchange(ref _queueProcessing, 0, 1);
				}
			}
		}

		public FileSystemInterface(string path, ILogger logger, TrustedFiscalModuleService fiscalModuleService)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException("path");
			}
			_logger = (logger ?? throw new ArgumentNullException("logger"));
			_fiscalModuleService = (fiscalModuleService ?? throw new ArgumentNullException("fiscalModuleService"));
			// A missing folder leaves the instance inert: _path, the subfolders and the timer stay
			// unset and no pass is started.
			if (!Directory.Exists(path))
			{
				_logger.LogWarning("Directory '" + path + "' does not exist, file system interface disabled.");
				return;
			}
			_logger.LogInformation("File system interface activated at path: '" + path + "'");
			_path = path;
			_processedPath = Path.Combine(_path, "processed");
			Directory.CreateDirectory(_processedPath);
			_responsePath = Path.Combine(_path, "response");
			Directory.CreateDirectory(_responsePath);
			_timer = new System.Timers.Timer();
			// This is a one-shot timer. Each pass stops it on entry and starts it in finally, so
			// the next scan begins one second after the previous one ends.
			_timer.AutoReset = false;
			_timer.Interval = 1000.0;
			_timer.Elapsed += delegate(object sender, ElapsedEventArgs args)
			{
				_ProcessFiles();
			};
			// The first pass runs on the thread pool so the constructor returns at once, and that
			// pass also starts the timer for the first time.
			Task.Run(_ProcessFiles);
		}

		public void StartQueueProcessing()
		{
			Task.Run(_ProcessFiles);
		}

		private void _ProcessFiles()
		{
			// Only one run owns the queue at a time; a run started meanwhile returns at once.
			if (Interlocked.CompareExchange(ref _queueProcessing, 1, 0) != 0)
			{
				return;
			}
			_timer.Stop();
			try
			{
				HashSet<string> skipped = new HashSet<string>();
				// The query is lazy, so each Any and foreach re-reads the folder. Passes repeat
				// until only skipped files remain or a stop is requested, which also picks up
				// requests added during the pass.
				for (IEnumerable<(string, string, string)> files = _GetFileList().Where(o => !skipped.Contains(o.Item1)); files.Any() && !StopQueueProcessing; files = _GetFileList().Where(o => !skipped.Contains(o.Item1)))
				{
					foreach (var item in files)
					{
						if (StopQueueProcessing)
						{
							break;
						}
						Directory.CreateDirectory(_processedPath);
						Directory.CreateDirectory(_responsePath);
						int retryCount = 0;
						string responseData = null;
						// I/O failures get up to four attempts. After the fourth, the path goes
						// into skipped and is not tried again during this call of _ProcessFiles.
						while (retryCount < 4)
						{
							try
							{
								// Once the operation has produced its result, later attempts only
								// retry writing the response and moving the file, so an I/O
								// failure there does not run the operation twice.
								if (responseData == null)
								switch (item.Item3.ToLower())
								{
								case "document":
									responseData = _ProcessInternal(item.Item1, item.Item3, (Document document) => _fiscalModuleService.GetTrustedFiscalModule(document.UniqueClientId, "", "").StoreDocument(document), (Document document) => document.UniqueClientId);
									break;
								case "validatedocument":
									responseData = _ProcessInternal(item.Item1, item.Item3, (Document document) => _GetFiscalModule(document.UniqueClientId, "", "").ValidateDocument(document, false, false), (Document document) => document.UniqueClientId);
									break;
								case "createclient":
									responseData = _ProcessInternal(item.Item1, item.Item3, delegate(FiscalClient client)
									{
										_GetFiscalModuleManagement().CreateClient(client);
										return "OK";
									});
									break;
								case "createclientbycloud":
									responseData = _ProcessInternal(item.Item1, item.Item3, (CreateClientByCloudData createClientCommand) => _GetFiscalModuleManagement().CreateClientByCloud(createClientCommand.CompanyIdentification, createClientCommand.StoreNumber, createClientCommand.TerminalNumber, createClientCommand.ApiKey, createClientCommand.ApiSecret));
									break;
								case "restoreclientbycloud":
									responseData = _ProcessInternal(item.Item1, item.Item3, (CreateClientByCloudData restorebyCloud) => _GetFiscalModuleManagement().RestoreClientByCloud(restorebyCloud.CompanyIdentification, restorebyCloud.StoreNumber, restorebyCloud.TerminalNumber, restorebyCloud.ApiKey, restorebyCloud.ApiSecret));
									break;
								case "getclientid":
									responseData = _ProcessInternal(item.Item1, item.Item3, (GetClientData getClient) => (_GetFiscalModuleManagement().GetClientId(getClient.CompanyIdentification, getClient.StoreNumber, getClient.TerminalNumber)?.ToString()) ?? string.Empty);
									break;
								case "initializeclient":
									responseData = _ProcessInternal(item.Item1, item.Item3, (InitializeData initializeData) => _fiscalModuleService.GetTrustedFiscalModule(initializeData.UniqueClientId, "", "").InitializeClient(TrustedFiscalModule.GetStartDocument(initializeData.UniqueClientId, initializeData.BookDate)), (InitializeData initializeData) => initializeData.UniqueClientId);
									break;
								case "cloudconnect":
									responseData = _ProcessInternal(item.Item1, item.Item3, delegate(CloudConnectData cloudConnectData)
									{
										if (cloudConnectData.PersistDays.HasValue)
										{
											string data = JsonConvert.SerializeObject(cloudConnectData);
											// Stores the whole request, credentials included,
											// encrypted with a key built from a fixed prefix and
											// the lowercased client id. _ProcessInternal reads
											// this file back before later requests for that
											// client.
											File.WriteAllText(Path.Combine(_path, cloudConnectData.UniqueClientId.ToString() + ".cloudConnect"), PasswordEncryption.EncryptString(data, "CLOUD_CONNECT_KEY_PLACEHOLDER-" + cloudConnectData.UniqueClientId.ToString().ToLower(), ""));
										}
										_fiscalModuleService.GetTrustedFiscalModule(cloudConnectData.UniqueClientId, cloudConnectData.ApiKey, cloudConnectData.ApiSecret);
										return "OK";
									});
									break;
								case "auditlog":
									responseData = _ProcessInternal(item.Item1, item.Item3, delegate(AuditLogEntry auditLogEntry)
									{
										TrustedFiscalModule trustedFiscalModule = _fiscalModuleService.GetTrustedFiscalModule(auditLogEntry.UniqueClientId, "", "");
										AuditLogEntry lastAuditLogEntry = trustedFiscalModule.GetLastAuditLogEntry();
										// Keeps audit times non-decreasing. If the last entry is
										// at 10:00:05 and this one says 10:00:03, it is stored at
										// 10:00:06 with the original time added to the message.
										if (lastAuditLogEntry != null && lastAuditLogEntry.RecordDateTime > auditLogEntry.RecordDateTime)
										{
											auditLogEntry.Message += $" (original record time: {auditLogEntry.RecordDateTime:O})";
											auditLogEntry.RecordDateTime = lastAuditLogEntry.RecordDateTime.AddSeconds(1.0);
										}
										return trustedFiscalModule.AddAuditLog(auditLogEntry, out var _);
									}, (AuditLogEntry auditLog) => auditLog.UniqueClientId);
									break;
								case "digitalreceipt":
									responseData = _ProcessInternal(item.Item1, item.Item3, delegate(DigitalReceiptData digitalReceipt)
									{
										if (string.IsNullOrEmpty(digitalReceipt.PdfDataBase64))
										{
											throw new InvalidOperationException("Pdf data string is empty.");
										}
										TrustedFiscalModule trustedFiscalModule = _fiscalModuleService.GetTrustedFiscalModule(digitalReceipt.UniqueClientId, "", "");
										MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(digitalReceipt.PdfDataBase64));
										memoryStream.Seek(0L, SeekOrigin.Begin);
										return trustedFiscalModule.UploadDigitalReceipt(memoryStream, digitalReceipt.ReceiptMetaData);
									}, (DigitalReceiptData receiptData) => receiptData.UniqueClientId);
									break;
								default:
									throw new NotImplementedException("File type '" + item.Item3 + "' not supported.");
								}
								// Example: 00000000000000042.document.request produces
								// response/00000000000000042.document.response with the JSON
								// result, then moves to processed.
								File.WriteAllText(Path.Combine(_responsePath, Path.GetFileNameWithoutExtension(item.Item1) + ".response"), responseData);
								try
								{
									File.Move(item.Item1, Path.Combine(_processedPath, Path.GetFileName(item.Item1)));
								}
								catch (IOException moveException)
								{
									// If the move fails, the request is deleted so the next scan
									// does not handle it again.
									_logger.LogWarning(moveException, "File cannot be moved '" + item.Item1 + "', will be deleted.");
									File.Delete(item.Item1);
								}
								break;
							}
							catch (IOException ioException)
							{
								_logger.LogWarning(ioException, "Error processing file '" + item.Item1 + "'.");
								Thread.Sleep(100);
								retryCount++;
								if (retryCount == 4)
								{
									skipped.Add(item.Item1);
								}
								continue;
							}
							catch (Exception exception)
							{
								_logger.LogError(exception, "Error processing file '" + item.Item1 + "'.");
								// Any non-I/O failure is final and is not retried. This covers
								// unparsable JSON, unknown types and module errors. The exception
								// text goes to a .error file named like the .response would be,
								// and the request moves to processed.
								File.WriteAllText(Path.Combine(_responsePath, Path.GetFileNameWithoutExtension(item.Item1) + ".error"), exception.ToString());
								File.Move(item.Item1, Path.Combine(_processedPath, Path.GetFileName(item.Item1)));
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// This catches errors outside the per-file handlers, such as listing the folder;
				// finally still clears the flag and re-arms the timer.
				_logger.LogError(ex, "Files can't be processed.");
			}
			finally
			{
				QueueProcessing = false;
				_timer.Start();
			}
		}

		/// <summary>
		/// Deserializes the request file as TType. When getUniqueClientId is given, it first
		/// reconnects that client with credentials from its stored .cloudConnect file. It then
		/// returns processFunction's result as JSON text, so "OK" becomes a quoted JSON string. A
		/// null deserialization result is turned into an exception, and every exception is logged
		/// and rethrown for the caller's retry or .error handling.
		/// </summary>
		private string _ProcessInternal<TType>(string filename, string type, Func<TType, object> processFunction, Func<TType, Guid> getUniqueClientId = null)
		{
			try
			{
				TType item = JsonConvert.DeserializeObject<TType>(File.ReadAllText(filename));
				if (item == null)
				{
					throw new NullReferenceException("Error parsing data of type '" + type + "'.");
				}
				try
				{
					if (getUniqueClientId != null)
					{
						Guid id = getUniqueClientId(item);
						if (File.Exists(Path.Combine(_path, $"{id}.cloudConnect")))
						{
							string encryptedCloudConnect = File.ReadAllText(Path.Combine(_path, $"{id}.cloudConnect"));
							// Only content that PasswordEncryption recognises as encrypted is
							// decrypted. Any failure in this block is logged and processing goes
							// on without the stored credentials.
							if (!string.IsNullOrEmpty(encryptedCloudConnect) && PasswordEncryption.IsEncryptedPasswordString(encryptedCloudConnect))
							{
								CloudConnectData cloudConnectData = JsonConvert.DeserializeObject<CloudConnectData>(PasswordEncryption.DecryptPasswordString(encryptedCloudConnect, "CLOUD_CONNECT_KEY_PLACEHOLDER-" + id.ToString().ToLower(), ""));
								if (cloudConnectData != null)
								{
									_fiscalModuleService.GetTrustedFiscalModule(cloudConnectData.UniqueClientId, cloudConnectData.ApiKey, cloudConnectData.ApiSecret);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					_logger.LogError(ex, "Error using stored cloudConnect data.");
				}
				return JsonConvert.SerializeObject(processFunction(item));
			}
			catch (Exception exception)
			{
				_logger.LogError(exception, "Error processing '" + type + "'.");
				throw;
			}
		}

		/// <summary>
		/// Turns a null from the service into KeyNotFoundException; of the request types, only
		/// validatedocument goes through this.
		/// </summary>
		private TrustedFiscalModule _GetFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "")
		{
			return _fiscalModuleService.GetTrustedFiscalModule(uniqueClientId, cloudApiKey, cloudApiSecret) ?? throw new KeyNotFoundException($"Client with id '{uniqueClientId}' not found.");
		}

		private FiscalModuleManagement _GetFiscalModuleManagement()
		{
			// Each request builds a new management object from the service's configuration
			// provider and proxy settings.
			return new FiscalModuleManagement(_logger, _fiscalModuleService.ConfigurationProvider, "", _fiscalModuleService.ProxyConfiguration);
		}

		private IEnumerable<(string, string, string)> _GetFileList()
		{
			// Matches exactly 17 digits, a dot, a type without dots, then .request. The tuple is
			// used as path, order and type, and fixed-width digits make text order equal numeric
			// order.
			string pattern = "(?<order>[0-9]{17,17})\\.(?<type>[^\\.]+)\\.request";
			return from o in Directory.GetFiles(_path, "*.request", SearchOption.TopDirectoryOnly).FilterByGroupValue(pattern, "order", "type")
				orderby o.Item2
				select o;
		}
	}
}
