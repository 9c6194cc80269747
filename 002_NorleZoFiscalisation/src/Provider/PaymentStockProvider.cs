using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Transactions;
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Provider
{
    /// <summary>
    /// This class provides the registration of payments when using fiscal printing per stock.
    /// </summary>
    [Obsolete("No longer used from version 1.2 and above.")]
    public class PaymentStockProvider : IStorageProvider, IDocumentInterface, IDisposable
    {
        protected FiscalClient _fiscalClient;
        protected List<DocumentType> _supportedDocumentTypes = new List<DocumentType>();
        protected string _storageRootPath = string.Empty;
        protected List<Guid> _openTransactions = new List<Guid>();

        /// <summary>
        /// Standard constructor with FiscalClient as dependency-injection. DefaultRootPath will be 'common application data' of the actual framework.
        /// </summary>
        /// <param name="fiscalClient">Client this instance is related to.[req]</param>
        /// <param name="storageRootPath">Custom storage path, if your .NET environment does not provide a valid 'common application data'. Normally you should not set this, so leave this ''.[opt]</param>
        public PaymentStockProvider(FiscalClient fiscalClient, string storageRootPath = "")
        {
            _supportedDocumentTypes.Add(DocumentType.Receipt);
            _supportedDocumentTypes.Add(DocumentType.PayIn);
            _supportedDocumentTypes.Add(DocumentType.OpeningBalance);
            _supportedDocumentTypes.Add(DocumentType.PayOut);
            _supportedDocumentTypes.Add(DocumentType.Invoice);
            _supportedDocumentTypes.Add(DocumentType.DeliveryNote);
            _supportedDocumentTypes.Add(DocumentType.EndOfDay);
            _supportedDocumentTypes.Add(DocumentType.LongTermOrder);

            _fiscalClient = fiscalClient ?? throw new ArgumentNullException(nameof(fiscalClient));
            _storageRootPath = storageRootPath;
        }

        public IReadOnlyList<DocumentType> SupportedDocumentTypes => _supportedDocumentTypes;

        public IReadOnlyList<DocumentType> ProcessingDocumentTypes => _supportedDocumentTypes;
            
        /// <summary>
        /// Start transaction for saving remaining stock for given payments.
        /// This method MUST called before starting any transaction operation or fiscal print.
        /// It is also possible to revert a commited transaction, when the database number (fiscal client id) is equal.
        /// </summary>
        /// <param name="transactionId">Transaction id of outer database scope.[req]</param>
        public void BeginTransaction(Guid? transactionId)
        {
            if (!transactionId.HasValue || transactionId.Value == Guid.Empty)
                throw new ArgumentNullException(nameof(transactionId));

            // The id is recorded only after the file check, so a failed begin leaves it unlisted
            // and Dispose does not delete the transaction file that another open transaction owns.
            string stockFilename = GetClientTransactionStockFilename(_fiscalClient.UniqueClientId);
            // Only one transaction per fiscal client can be open at a time, because the
            // transaction file name depends on the client id alone, not on the transaction id.
            if (File.Exists(stockFilename))
            {
                throw new TransactionException("Cannot start new Transaction, already a running transaction exists.");
            }

            _openTransactions.Add(transactionId.Value);

            // The transaction works on a copy of the committed stock; if there is none, an empty
            // file is created, which ReadClientStockfile reads as null so StoreDocument starts a
            // fresh stock.
            if (File.Exists(GetClientStockFilename(_fiscalClient.UniqueClientId))) 
                File.Copy(GetClientStockFilename(_fiscalClient.UniqueClientId), stockFilename);
            else
            {
                if (!Directory.Exists(Path.GetDirectoryName(stockFilename))) 
                    Directory.CreateDirectory(Path.GetDirectoryName(stockFilename));
                using (File.Create(stockFilename))
                {}
            }
        }

        /// <summary>
        /// Commit all pyament changes for this transaction.
        /// Changes availabilty in other processes MUST be  completed after this function call. 
        /// MUST be called after a succeeded transaction operation or fiscal print.
        /// A not commited transaction MUST be reverted by call of 'RollbackTransaction(...)' to prevent data inconsistenties.
        /// </summary>
        public void CommitTransaction(Guid? transactionId)
        {
            if (!transactionId.HasValue || transactionId.Value == Guid.Empty)
                throw new ArgumentNullException(nameof(transactionId));

            // Commit needs the file made by BeginTransaction; without it there is nothing to
            // promote, so the transaction state is unknown.
            if(!File.Exists(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId)))
                throw new TransactionInDoubtException("No transaction file exists.");

            _openTransactions.Remove(transactionId.Value);

            // File.Move fails if the target exists, so the old stock file must be deleted first.
            if (File.Exists(GetClientStockFilename(_fiscalClient.UniqueClientId)))
                File.Delete(GetClientStockFilename(_fiscalClient.UniqueClientId));

            // A ".delete" marker exists only if StoreDocument saw an end-of-day document in this
            // transaction; committing then removes the marker, the transaction file and the stock
            // file, so the next transaction starts from an empty stock.
            if (!File.Exists(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId) + ".delete"))
                File.Move(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId), GetClientStockFilename(_fiscalClient.UniqueClientId));
            else
            {
                File.Delete(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId) + ".delete");
                File.Delete(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId));
                File.Delete(GetClientStockFilename(_fiscalClient.UniqueClientId));
            }
        }

        /// <summary>
        /// Reverts all pyament changes for this transaction.
        /// MUST be called in any situation if 'CommitTransaction(...)' was not called.
        /// </summary>
        public void RollbackTransaction(Guid? transactionId)
        {
            if (!transactionId.HasValue || transactionId.Value == Guid.Empty)
                throw new ArgumentNullException(nameof(transactionId));

            // The id is removed before the file check, so rolling back twice, or after a commit,
            // does nothing and does not throw.
            _openTransactions.Remove(transactionId.Value);

            if (!File.Exists(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId)))
                return;
            File.Delete(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId));
            File.Delete(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId) + ".delete");
        }

        /// <summary>
        /// Signalling the provider to store the payments of given document.
        /// </summary>
        /// <param name="transactionId">Transaction id of outer database scope.[req]</param>
        /// <param name="document">Document to get payments from.[req]</param>
        public void StoreDocument(Guid? transactionId, Document document)
        {
            if (!transactionId.HasValue || transactionId.Value == Guid.Empty)
                throw new ArgumentNullException(nameof(transactionId));
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            
            // A document without payments changes nothing, including an end-of-day document, which
            // then does not clear the stock.
            if ((document.Payments == null) || (document.Payments.Count == 0))
                return;

            // EOD is special
            if (document.DocumentType == DocumentType.EndOfDay)
            {
                // End-of-day only drops a marker beside the transaction file; the stock itself is
                // cleared when the transaction is committed, so a rollback keeps the balances. A
                // second end-of-day in the same transaction makes File.Copy throw because the
                // marker already exists.
                File.Copy(GetClientTransactionStockFilename(_fiscalClient.UniqueClientId), GetClientTransactionStockFilename(_fiscalClient.UniqueClientId) + ".delete");
                return;
            }

            var paymentStock = ReadStockfile(true);
            if (paymentStock == null)
                paymentStock = new PaymentStockInfo { UniqueClientIdentifier = _fiscalClient.UniqueClientId};

            // Guards against a stock file copied in from another client's folder; the hash alone
            // would not catch it because it covers the client id as stored.
            if(paymentStock.UniqueClientIdentifier != _fiscalClient.UniqueClientId)
                throw new InvalidDataException("Stock file is from another fiscal client.");

            // merge payments
            foreach (DocumentPayment documentPayment in document.Payments)
            {
                // Payments are matched only by their readable id; the currency must then agree,
                // and amounts are summed, e.g. stored 10.00 plus 2.50 gives 12.50.
                Payment existingPayment = paymentStock.Payments?.FirstOrDefault(f => f.UniqueReadablePaymentIdentifier == documentPayment.UniqueReadablePaymentIdentifier);
                if (existingPayment is null)
                {
                    if (paymentStock.Payments == null)
                        paymentStock.Payments = new List<Payment>();

                    paymentStock.Payments.Add(new Payment
                    {
                        UniqueReadablePaymentIdentifier = documentPayment.UniqueReadablePaymentIdentifier,
                        Amount = documentPayment.Amount,
                        CurrencyIsoCode = documentPayment.CurrencyIsoCode,
                        ForeignAmount = documentPayment.ForeignAmount,
                        ForeignAmountExchangeRate = documentPayment.ForeignAmountExchangeRate
                    });
                }
                else
                {
                    if(existingPayment.CurrencyIsoCode != documentPayment.CurrencyIsoCode)
                        throw new ConstraintException($"Currency Code of stored payment ('{existingPayment.CurrencyIsoCode}') with id '{existingPayment.UniqueReadablePaymentIdentifier}' does not equal currency code of given payment ('{documentPayment.CurrencyIsoCode}') with id '{documentPayment.UniqueReadablePaymentIdentifier}'.");
                    existingPayment.Amount += documentPayment.Amount;
                    existingPayment.ForeignAmount += documentPayment.ForeignAmount;
                }
            }

            WriteStockfile(paymentStock, true);
        }

        /// <summary>
        /// Validates the given document against the actual stock.
        /// MUST be called before 'StoreDocument(...)' and after 'BeginTransaction(...)'.
        /// </summary>
        /// <param name="document">Document to validate.[req]</param>
        /// <returns></returns>
        public List<DocumentValidationError> ValidateDocument(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            if((document.Payments == null) || (document.Payments.Count == 0))
                return new List<DocumentValidationError>();

            // check if UniqueReadablePaymentIdentifier is set at any payment
            List<DocumentValidationError> errors = new List<DocumentValidationError>();
            foreach (DocumentPayment documentPayment in document.Payments)
            {
                // Missing ids are reported, but checking continues so every payment with an empty
                // id is listed.
                if(string.IsNullOrEmpty(documentPayment.UniqueReadablePaymentIdentifier))
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"You must set 'UniqueReadablePaymentIdentifier' at each payment to check.", ""));
            }

            if (document.FiscalClient == null)
                return errors;

            // Validation reads the committed stock, not the transaction file, so payments stored
            // earlier in the same open transaction are not checked here.
            var paymentStock = ReadStockfile(false);
            if (paymentStock == null)
                return errors;

            // check stock
            foreach (DocumentPayment documentPayment in document.Payments)
            {
                // Payments that have no stored counterpart yield no error; only an id stored with
                // a different currency is reported.
                errors.AddRange(paymentStock.Payments.Where(f => f.UniqueReadablePaymentIdentifier == documentPayment.UniqueReadablePaymentIdentifier && f.CurrencyIsoCode != documentPayment.CurrencyIsoCode)
                    .Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"Currency Code of stored payment ('{s.CurrencyIsoCode}') with id '{s.UniqueReadablePaymentIdentifier}' does not equal currency code of given payment ('{documentPayment.CurrencyIsoCode}') with id '{documentPayment.UniqueReadablePaymentIdentifier}'.", ""))
                    .ToList());
            }

            return errors;
        }

        /// <summary>
        /// This function get the actual stock of a given fiscalclient.
        /// </summary>
        /// <param name="uniqueClientId">Unique Client id.[req]</param>
        /// <returns>List of payments, NULL if no stock information is available.</returns>
        public List<Payment> GetActualStock(Guid uniqueClientId)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            return ReadClientStockfile(uniqueClientId, false)?.Payments;
        }

        public void Dispose()
        {
            // Works on a copy because RollbackTransaction removes entries from the list being
            // iterated.
            List<Guid> openTransactions = _openTransactions.ToList();
            foreach (Guid openTransaction in openTransactions)
            {
                RollbackTransaction(openTransaction);
            }
        }

        internal virtual string GetClientStockFilename(Guid uniqueClientId)
        {
            // An empty root path selects the platform's standard client data folder; otherwise
            // each client gets a subfolder named after its id.
            if (string.IsNullOrEmpty(_storageRootPath))
                return Path.Combine(TrustedFiscalModule.GetStaticStandardLocalClientDataPath(uniqueClientId), "paymentStock.info");
            else
                return Path.Combine(_storageRootPath, uniqueClientId.ToString(), "paymentStock.info");
        }

        internal virtual string GetClientTransactionStockFilename(Guid uniqueClientId)
        {
            if (string.IsNullOrEmpty(_storageRootPath))
                return Path.Combine(TrustedFiscalModule.GetStaticStandardLocalClientDataPath(uniqueClientId), "paymentStock.info.transaction");
            else
                return Path.Combine(_storageRootPath, uniqueClientId.ToString(), "paymentStock.info.transaction");
        }

        protected PaymentStockInfo ReadStockfile(bool isTransaction)
        {
            return ReadClientStockfile(_fiscalClient.UniqueClientId, isTransaction);
        }

        protected PaymentStockInfo ReadClientStockfile(Guid uniqueClientId, bool isTransaction)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            string filename = isTransaction ? GetClientTransactionStockFilename(uniqueClientId) : GetClientStockFilename(uniqueClientId);
            if (!File.Exists(filename))
                return null;

            string data = File.ReadAllText(filename);
            if (string.IsNullOrEmpty(data))
                return null;

            // Because every property is marked JsonRequired, a file missing any of them makes
            // deserialisation throw instead of returning partial data.
            PaymentStockInfo stockInfo = JsonConvert.DeserializeObject<PaymentStockInfo>(data);
            if (stockInfo == null)
                return null;

            // A file whose contents do not reproduce the stored hash is rejected instead of
            // silently used.
            if (!stockInfo.CheckHashCode())
                throw new FormatException($"Hashcode of readed file '{filename}' is incorrect.");

            return stockInfo;
        }

        protected void WriteStockfile(PaymentStockInfo paymentStockInfo, bool isTransaction)
        {
            // The hash must be refreshed before serialising, or the next read would fail the
            // check.
            paymentStockInfo.CreateHashCode();
            string filename = isTransaction ? GetClientTransactionStockFilename(_fiscalClient.UniqueClientId) : GetClientStockFilename(_fiscalClient.UniqueClientId);
            if (!Directory.Exists(Path.GetDirectoryName(filename)))
                Directory.CreateDirectory(Path.GetDirectoryName(filename));

            File.WriteAllText(filename, JsonConvert.SerializeObject(paymentStockInfo));
        }
    }

    public sealed class PaymentStockInfo
    {
        [JsonRequired]
        public Guid UniqueClientIdentifier { get; set; }

        [JsonRequired]
        public List<Payment> Payments { get; set; } = new List<Payment>();

        [JsonProperty(nameof(Hash))]
        [JsonRequired]
        public string Hash { get; private set; }

        /// <summary>
        /// This text is part of the hash, so editing it in the file also breaks the check.
        /// </summary>
        [JsonRequired]
        public string EditInfo { get; set; } = "#### Do not change data in this file. ####";

        public bool CheckHashCode()
        {
            return _CreateHashCode() == Hash;
        }

        internal void CreateHashCode()
        {
            Hash = _CreateHashCode();
        }

        private string _CreateHashCode()
        {
            // Amounts enter the hash rounded to two decimals, so 1.004 and 1.00 give the same
            // hash; the exchange rate is not covered. Changing this format makes every existing
            // file fail CheckHashCode.
            string hashSource = $"{UniqueClientIdentifier};{string.Join(":", Payments.Select(s => $"{s.UniqueReadablePaymentIdentifier}_{s.CurrencyIsoCode}_{s.Amount:0.00}_{s.ForeignAmount:0.00}").ToArray())};{EditInfo}";
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(hashSource));
                return hash == null ? null : Convert.ToBase64String(hash);
            }
        }
    }
}
