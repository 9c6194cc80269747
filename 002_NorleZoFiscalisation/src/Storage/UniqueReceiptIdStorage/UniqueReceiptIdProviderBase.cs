/*
 * Generates consecutive receipt ids for one client. The stored content is the four-character tail
 * of the last id. GetNextUniqueReceiptId reads it, decodes it to a number, adds one, builds the
 * new id and stores the new tail. Subclasses supply only GetContent and SetContent. Failures are
 * logged and reported as null results instead of exceptions.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.IO;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Entities;
using System;

namespace NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage
{
    public abstract class UniqueReceiptIdProviderBase : LoggingBase, IUniqueReceiptIdProvider
    {
        protected Guid ClientId { get; }

        public UniqueReceiptIdProviderBase(ILogger logger, Guid clientId, string logSource = "")
            : base(logger, string.IsNullOrEmpty(logSource) ? nameof(UniqueReceiptIdProviderBase) : logSource)
        {
            // An empty client id throws ArgumentNullException, even though the argument itself is
            // not null.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            ClientId = clientId;
        }

        /// <summary>
        /// Returns the full new id and outputs its four-character tail. The tail is also persisted,
        /// so the next GetNextUniqueReceiptId call continues from it. If any exception occurs, both
        /// results are null.
        /// </summary>
        public string GetNextUniqueReceiptIdFromLastId(string globalClientShortId, uint lastId, out string receiptIdBase62)
        {
            string receiptIdStringRaw = null;
            receiptIdBase62 = null;
            try
            {
                uint newIdRaw = lastId + 1;
                NorleZoReceiptId norleZoReceiptId =
                    new NorleZoReceiptId(globalClientShortId, newIdRaw);
                _logger?.LogInformation($"NorleZo receipt id created with value '{norleZoReceiptId}'.");

                receiptIdStringRaw = norleZoReceiptId.Id;
                // The last four digits of the receipt id needs to be in base62 to be printed to the printer
                receiptIdBase62 = norleZoReceiptId.Id.Right(4);

                // SetContent uses its default overwrite of true, so the stored tail always
                // advances.
                SetContent(receiptIdBase62);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error while generating receipt id.");
                receiptIdStringRaw = receiptIdBase62 = null;
            }

            return receiptIdStringRaw;
        }

        public string GetNextUniqueReceiptId(string globalClientShortId, out string receiptIdBase62)
        {
            string receiptIdStringRaw = null;
            receiptIdBase62 = null;
            try
            {
                string fileContent = GetContent();

                // Exception should not needed here as it was already checked while adding the last id
                if (string.IsNullOrEmpty(fileContent))
                {
                    _logger?.LogWarning("Cannot generate receipt id.");
                }
                else
                {
                    // Decodes the stored four-character tail back into the last numeric id, which
                    // is then incremented.
                    var lastIdRaw = fileContent.FromBase62<uint>();
                    receiptIdStringRaw = GetNextUniqueReceiptIdFromLastId(globalClientShortId, lastIdRaw, out receiptIdBase62);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error while generating receipt id.");
            }

            return receiptIdStringRaw;
        }

        /// <summary>
        /// Stores "0000" only when nothing is stored yet. The out value is "0000" even if existing
        /// content was kept.
        /// </summary>
        public void InitializeReceiptId(out string receiptIdBase62)
        {
            receiptIdBase62 = "0000";
            SetContent(receiptIdBase62, false);
        }

        protected abstract string GetContent();
        protected abstract void SetContent(string content, bool overwrite = true);
    }
}
