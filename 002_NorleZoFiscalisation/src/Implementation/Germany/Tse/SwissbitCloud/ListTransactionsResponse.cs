using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud
{
    /// <summary>
    /// List Transaction result
    /// </summary>
    public class ListTransactionsResponse
    {
        /// <summary>
        /// Transaction number
        /// </summary>
        public long TransactionNumber { get; set; }
        /// <summary>
        /// Client ID
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// External ID of the transaction
        /// </summary>
        public string ExternalTransactionId { get; set; }
        /// <summary>
        /// Current transaction state: active or finished
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Time of the last logging step of this transaction
        /// </summary>
        public DateTime LogTime { get; set; }
    }
}
