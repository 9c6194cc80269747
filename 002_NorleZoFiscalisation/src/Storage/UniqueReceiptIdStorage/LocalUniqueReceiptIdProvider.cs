/*
 * Keeps a client's receipt-id counter text in the file "<base>/<clientId>/Receipt.id". The base
 * class decides what text is read and written.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.IO;
using Path = System.IO.Path;
using System;
using System.IO;

namespace NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage
{
    public class LocalUniqueReceiptIdProvider : UniqueReceiptIdProviderBase
    {
        private string _storageBasePath;
        private const string NorleZoReceiptIdFilename = "Receipt.id";

        public LocalUniqueReceiptIdProvider(ILogger logger, Guid clientId, string storageBasePath)
            : base(logger, clientId, nameof(LocalUniqueReceiptIdProvider))
        {
            if (string.IsNullOrEmpty(storageBasePath))
            {
                throw new ArgumentNullException(nameof(storageBasePath));
            }

            _storageBasePath = storageBasePath;
        }

        /// <summary>
        /// Write-only and internal. It changes the folder used by later GetContent and SetContent
        /// calls.
        /// </summary>
        internal string StorageBasePath
        {
            set { _storageBasePath = value; }
        }

        /// <summary>
        /// Returns null when the file is missing. The base class treats null as "cannot generate"
        /// and logs a warning.
        /// </summary>
        protected override string GetContent()
        {
            // Check if file exists - in the case of a new installation or if the user deleted it by accident
            string content = null;
            string fileName = _GetFileName();
            if (!File.Exists(fileName))
            {
                _logger?.LogWarning("Receipt file not found.");
            }
            else
            {
                content = File.ReadAllText(fileName);
            }

            return content;
        }

        /// <summary>
        /// With overwrite false, an existing file is kept and only an error is logged.
        /// InitializeReceiptId relies on this so it does not reset an existing counter.
        /// </summary>
        protected override void SetContent(string content, bool overwrite = true)
        {
            string fileId = _GetFileName();
            if (!overwrite && File.Exists(fileId))
            {
                _logger?.LogError("Receipt id file already exists.");
                return;
            }

            FileOperation.WriteAllTextWithoutBuffering(fileId, content);
        }

        private string _GetFileName()
        {
            return Path.Combine(_storageBasePath, ClientId.ToString(), NorleZoReceiptIdFilename);
        }
    }
}
