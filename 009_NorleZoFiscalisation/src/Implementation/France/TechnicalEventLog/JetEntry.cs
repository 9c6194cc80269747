using System;

namespace NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog
{
    /// <summary>
    /// France TELD entry.
    /// </summary>
    public class JetEntry
    {
        /// <summary>
        /// Backing field, so that setting PreviousSignature also keeps SignatureChaining in step.
        /// </summary>
        private string _previousSignature;

        /// <summary>Initializes a new instance of the <see cref="JetEntry"/> class.</summary>
        public JetEntry()
        {
        }

        /// <summary>Gets or sets the event identifier.</summary>
        /// <value>The event identifier.</value>
        [Newtonsoft.Json.JsonProperty]
        public int EventId { get; internal set; }
        /// <summary>Gets the event code.</summary>
        /// <value>The event code.</value>
        [Newtonsoft.Json.JsonProperty]
        public int EventCode { get; private set; }
        /// <summary>Gets the back ground information.</summary>
        /// <value>The back ground information.</value>
        [Newtonsoft.Json.JsonProperty]
        public string BackGroundInfo { get; private set; }
        /// <summary>Gets the operation time.</summary>
        /// <value>The operation time.</value>
        [Newtonsoft.Json.JsonProperty]
        public DateTime OperationTime { get; private set; }
        /// <summary>Gets the operator identifier.</summary>
        /// <value>The operator identifier.</value>
        [Newtonsoft.Json.JsonProperty]
        public string OperatorId { get; private set; }
        /// <summary>Gets the cash register identifier.</summary>
        /// <value>The cash register identifier.</value>
        [Newtonsoft.Json.JsonProperty]
        public string CashRegisterId { get; private set; }
        /// <summary>Gets or sets a value indicating whether this <see cref="JetEntry"/> can be purged.</summary>
        /// <value><c>true</c> if purgable; otherwise, <c>false</c>.</value>
        [Newtonsoft.Json.JsonProperty]
        public bool Purgable { get; set; }
        /// <summary>Gets a value indicating whether if a signature was given for this entry (Y) or there is no signature (N).</summary>
        /// <value><c>true</c> if a signature was given for this entry (Y) or there is no signature (N).</value>
        [Newtonsoft.Json.JsonProperty]
        public char SignatureChaining { get; private set; }
        /// <summary>Gets or sets the value of the previous signature.</summary>
        /// <value>The value of the previous signature.</value>
        [Newtonsoft.Json.JsonProperty]
        public string PreviousSignature
        {
            // Returns the stored value as set, with no normalisation.
            get { return _previousSignature; }
            set
            {
                _previousSignature = value;
                // Null and empty both count as unchained ('N'). Any other value gives 'Y'.
                // SignatureChaining has a private setter, so this is the only place that changes
                // it after construction.
                SignatureChaining = string.IsNullOrEmpty(_previousSignature) ? 'N' : 'Y';
            }
        }
        /// <summary>Gets or sets the record creation date and time.</summary>
        /// <value>The record date and time.</value>
        public DateTime RecordDateTime { get; set; }
        /// <summary>Gets or sets the signature.</summary>
        /// <value>The signature.</value>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Signature { get; set; }
    }
}
