using Newtonsoft.Json;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    /// <summary>
    /// TseResponse
    /// </summary>
    public class TseResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TseResponse" /> class.
        /// </summary>
        public TseResponse(int transactionNumber, int lastTransactionRevision, string processData, string processType, string signature, long signatureCounter, long timeStart, long timeEnd, string errorDescription, string tseSerial, string tseTimeFormat, string tseHashAlgorithm, string tsePublicKey, string printMessage)
        {
            // Every value is stored as passed, with no validation, so any of them may be null or
            // zero if the service left it out.
            TransactionNumber = transactionNumber;
            LastTransactionRevision = lastTransactionRevision;
            // The start and end times are raw long values exactly as received; this class does not
            // convert them.
            TransactionStartTime = timeStart;
            TransactionEndTime = timeEnd;
            ProcessData = processData;
            ProcessType = processType;
            Signature = signature;
            // The signature counter parameter is stored as TseSignatureCounter, so its name
            // differs from the constructor argument.
            TseSignatureCounter = signatureCounter;
            ErrorDescription = errorDescription;
            TseSerial = tseSerial;
            TseTimeFormat = tseTimeFormat;
            TseHashAlgorithm = tseHashAlgorithm;
            TsePublicKey = tsePublicKey;
            PrintMessage = printMessage;
        }

        /// <summary>
        /// Gets or Sets TransactionNumber
        /// </summary>
        public int TransactionNumber { get; private set; }

        /// <summary>
        /// Gets or Sets LastTransactionRevision
        /// </summary>
        public int LastTransactionRevision { get; private set; }

        /// <summary>
        /// Gets or Sets TransactionStartTime
        /// </summary>
        public long TransactionStartTime { get; private set; }

        /// <summary>
        /// Gets or Sets TransactionEndTime
        /// </summary>
        public long TransactionEndTime { get; private set; }

        /// <summary>
        /// Gets or Sets Signature
        /// </summary>
        public string Signature { get; private set; }

        /// <summary>
        /// Gets or Sets TseSignatureCounter
        /// </summary>
        public long TseSignatureCounter { get; private set; }

        /// <summary>
        /// Gets or Sets ProcessData
        /// </summary>
        public string ProcessData { get; private set; }

        /// <summary>
        /// Gets or Sets ProcessType
        /// </summary>
        public string ProcessType { get; private set; }

        /// <summary>
        /// Gets or Sets ErrorDescription
        /// </summary>
        public string ErrorDescription { get; private set; }

        /// <summary>
        /// The last five properties carry unit metadata needed for receipts and QR data alongside
        /// the signature.
        /// </summary>
        public string TseSerial { get; private set; }

        public string TseTimeFormat { get; private set; }

        public string TseHashAlgorithm { get; private set; }

        public string TsePublicKey { get; private set; }

        /// <summary>
        /// PrintMessage is get-only, so it can be set only by this constructor.
        /// </summary>
        public string PrintMessage { get; }
    }
}
