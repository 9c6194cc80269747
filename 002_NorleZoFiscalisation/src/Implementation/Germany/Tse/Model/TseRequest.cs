/*
 * Base of the transaction requests. It checks and stores the transaction number and revision, both
 * of which must be zero or more, and exposes ProcessData as the subclass's ToString output next to
 * the abstract ProcessType. The constants hold process type names for subclasses to return.
 */
using System;
using Newtonsoft.Json;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public abstract class TseRequest : TseRequestFormatBase
    {
        public const string PROCESSTYPE_ORDER = "Bestellung-V1";
        public const string PROCESSTYPE_RECEIPT = "Kassenbeleg-V1";
        public const string PROCESSTYPE_OTHERPROCESS = "SonstigerVorgang";

        public TseRequest(int transactionNumber, int transactionRevision)
        {
            if (transactionNumber < 0)
            {
                throw new ArgumentOutOfRangeException("transactionNumber", "TransactionNumber must be equal or greater 0.");
            }

            if (transactionRevision < 0)
            {
                throw new ArgumentOutOfRangeException("transactionRevision", "TransactionRevision must be equal or greater 0.");
            }

            TransactionNumber = transactionNumber;
            TransactionRevision = transactionRevision;
        }

        public int TransactionNumber { get; private set; }

        public int TransactionRevision { get; private set; }

        /// <summary>
        /// Recomputed from ToString on every read rather than stored.
        /// </summary>
        public string ProcessData
        {
            get { return this.ToString(); }
        }

        public abstract string ProcessType { get; }
    }
}
