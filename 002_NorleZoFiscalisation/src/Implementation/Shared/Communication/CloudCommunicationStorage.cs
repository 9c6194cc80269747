/*
 * Implements communication storage on top of a per-client data provider for document lists and
 * metadata, and a cloud blob server for result files. Every list method asks the provider for the
 * client's documents, maps each to its filename and, when a pattern is given, keeps only names
 * matching it as a regular expression. Moving a file records the send outcome in the metadata
 * first, then writes the result content as a new blob in a container named after the client id.
 */
using Microsoft.Azure.Devices.Client;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared;
using NorleZo.Cloud.Shared.Adapters;
using NorleZo.Cloud.Shared.Models;
using NorleZo.Common.Azure;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Offline;
using NorleZo.Fiscalisation.Offline.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
	public class CloudCommunicationStorage : CommunicationStorage
	{
		#region Fields
		private readonly ILogger _logger;
		private readonly IStoreDataProvider _dataProvider;
		private readonly ICloudServer _storageServer;
		/// <summary>
		/// Every provider query and blob container is scoped by this id, so one instance works only
		/// with one client's files.
		/// </summary>
		private readonly Guid _uniqueClientId;

		private readonly string _blobFolder;
		#endregion

		#region Constructors
		public CloudCommunicationStorage(string blobFolder, ILogger logger, Guid uniqueClientId, IStoreDataProvider storeDataProvider, ICloudServer storeCloudServer)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_dataProvider = storeDataProvider ?? throw new ArgumentNullException(nameof(storeDataProvider));
			_storageServer = storeCloudServer ?? throw new ArgumentNullException(nameof(storeCloudServer));
			_uniqueClientId = uniqueClientId;

			_blobFolder = blobFolder;
		}
		#endregion

		#region Methods
		public override IList<string> GetQueuedFiscalFiles(string pattern = "")
		{
			// Regex.IsMatch is unanchored, so a pattern like "abc" keeps any name containing it;
			// an empty pattern returns every queued name.
			return _dataProvider.GetQueuedFiscalFiles(_uniqueClientId)
				.Select(b => b.GetFilename())
				.Where(f => String.IsNullOrEmpty(pattern) || Regex.IsMatch(f, pattern)).ToList();
		}

		public override IList<string> GetErrorFiscalFiles(string pattern = "", bool returnErrorSupportFile = false)
		{
			return _dataProvider.GetErrorDocuments(_uniqueClientId, false)
				.Select(b => b.GetFilename())
				.Where(f => String.IsNullOrEmpty(pattern) || Regex.IsMatch(f, pattern)).ToList();
		}

		public override IList<string> GetAcceptedFiscalFiles(string pattern = "", bool returnAcceptedSupportFile = false)
		{
			return _dataProvider.GetAcceptedDocuments(_uniqueClientId, false).Select(b => b.GetFilename())
				.Where(f => String.IsNullOrEmpty(pattern) || Regex.IsMatch(f, pattern)).ToList();
		}

		public override IList<string> GetCompletedFiscalFiles(string pattern = "", FileMoveReason? supportFileType = null, string year = null) {
			return _dataProvider.GetCompletedDocuments(_uniqueClientId, false).Select(b => b.GetFilename())
				.Where(f => String.IsNullOrEmpty(pattern) || Regex.IsMatch(f, pattern)).ToList();
		}

		public override IList<string> GetAllFiscalFiles(string pattern, bool matchFilenameOnly = false, FileMoveReason? supportFileType = null, string year = null)
		{
			// The pattern goes to the provider and is also applied here; with matchFilenameOnly it
			// is tested against the name without its directory, e.g. "^r" keeps "out/r1.xml" only
			// in that mode.
			IEnumerable<string> filenames = _dataProvider.GetAllDocuments(_uniqueClientId, pattern, false).Select(b => b.GetFilename());

			if (!String.IsNullOrEmpty(pattern))
			{
				if (matchFilenameOnly)
				{
					filenames = filenames.Where(f => Regex.IsMatch(Path.GetFileName(f), pattern));
				}
				else
				{
					filenames = filenames.Where(f => Regex.IsMatch(f, pattern));
				}
			}

			return filenames.ToList();
		}

		public override void MoveFiscalFile(string fiscalFileName, FileMoveInfo fileMoveInfo, string content, bool isAsync, string year = null)
		{
			IMetadataModel metadata = _dataProvider.GetMetaData(_uniqueClientId, fiscalFileName);
			// The sent time is the current local time with offset; the error and accepted flags
			// come from the move reason, so Success sets both to false.
			_dataProvider.UpdateSentData(metadata, DateTimeOffset.Now,
				fileMoveInfo.FileMoveReason == FileMoveReason.Error, fileMoveInfo.FileMoveReason == FileMoveReason.Accepted, isAsync);
				
			string blobName = GetBlobResultFileName(fiscalFileName, _blobFolder, fileMoveInfo.FileMoveReason, isAsync);

			// An existing blob with the same name is deleted before upload, so a repeated move of
			// the same file with the same reason leaves only the latest content.
			if (_storageServer.ExistsBlob(_uniqueClientId.ToString(), blobName))
			{
				_logger.LogWarning("Blob '" + blobName + "' already exists, will be deleted.");
				_storageServer.DeleteBlob(blobName, _uniqueClientId.ToString());
			}

			
			using (Stream stream = _storageServer.CreateUploadStream(blobName, _uniqueClientId.ToString()))
			{
				// Disposing the writer also disposes the upload stream; Flush first pushes the
				// buffered text into it.
				using (var writer = new StreamWriter(stream))
				{
					writer.Write(content);
					writer.Flush();
				}
			}
		}

		/// <summary>
		/// Example: "r1.xml", folder "out", Error, async gives "out/r1_error_async.xml"; any other
		/// reason gives an empty suffix, so "out/r1_.xml" when not async.
		/// </summary>
		public static string GetBlobResultFileName(string fiscalFileName, string blobFolder, FileMoveReason moveReason, bool isAsync)
		{
			string suffix;

			switch (moveReason)
			{
				case FileMoveReason.Success:
					suffix = "success";
					break;
				case FileMoveReason.Error:
					suffix = "error";
					break;
				case FileMoveReason.Accepted:
					suffix = "accepted";
					break;
				default:
					suffix = "";
					break;
			}

			string asyncSuffix = isAsync ? "_async" : String.Empty;

			string modifiedFilename = $"{Path.GetFileNameWithoutExtension(fiscalFileName)}_{suffix}{asyncSuffix}{Path.GetExtension(fiscalFileName)}";
			return blobFolder + "/" + modifiedFilename;

		}
		#endregion
	}
}
