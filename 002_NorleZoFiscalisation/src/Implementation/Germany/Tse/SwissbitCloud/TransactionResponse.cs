using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud
{
    /// <summary>
    /// Transaction response
    /// </summary>
    public class TransactionResponse
    {
        /// <summary>
        /// The signature counter of the finalized transaction
        /// </summary>
        public long SignatureCounter { get; set; }

        /// <summary>
        /// The signature value
        /// </summary>
        public string SignatureValue { get; set; }

        /// <summary>
        /// Transaction finishing time
        /// </summary>
        public DateTime LogTime { get; set; }

        /// <summary>
        /// Transaction number
        /// </summary>
        public long TransactionNumber { get; set; }

        /// <summary>
        /// The serial number of the TSE.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
