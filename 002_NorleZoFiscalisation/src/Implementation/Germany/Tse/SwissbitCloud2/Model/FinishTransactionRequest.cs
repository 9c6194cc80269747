using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model {
    /// <summary>
    /// FinishTransactionRequest
    /// </summary>
    [DataContract(Name = "FinishTransactionRequest")]
    public class FinishTransactionRequest : IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FinishTransactionRequest" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected FinishTransactionRequest() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="FinishTransactionRequest" /> class.
        /// </summary>
        /// <param name="clientId">clientId (required).</param>
        /// <param name="processData">processData (required).</param>
        /// <param name="processType">processType (required).</param>
        /// <param name="transactionNumber">transactionNumber (required).</param>
        public FinishTransactionRequest(string clientId = default(string), string processData = default(string), string processType = default(string), int transactionNumber = default(int))
        {
            // to ensure "clientId" is required (not null)
            if (clientId == null)
            {
                // The three strings are checked in the order clientId, processData, processType.
                // The first null one throws, and the ones after it are not checked.
                throw new ArgumentNullException("clientId is a required property for FinishTransactionRequest and cannot be null");
            }
            else
            {
                // Only null is rejected. Empty strings pass and are sent as they are.
                this.ClientId = clientId;
            }

            // to ensure "processData" is required (not null)
            if (processData == null)
            {
                throw new ArgumentNullException("processData is a required property for FinishTransactionRequest and cannot be null");
            }
            else
            {
                // processData is stored unchanged. Any encoding it needs must be done before it
                // reaches this constructor.
                this.ProcessData = processData;
            }

            // to ensure "processType" is required (not null)
            if (processType == null)
            {
                throw new ArgumentNullException("processType is a required property for FinishTransactionRequest and cannot be null");
            }
            else
            {
                // processType is a plain string here, so no set of allowed values is checked on
                // this side.
                this.ProcessType = processType;
            }
            // TransactionNumber is an int. When omitted it becomes 0, and this constructor does
            // not reject 0 or negative numbers.
            this.TransactionNumber = transactionNumber;
        }

        /// <summary>
        /// Gets or Sets ClientId
        /// </summary>
        [DataMember(Name = "clientId", IsRequired = true, EmitDefaultValue = true)]
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or Sets ProcessData
        /// </summary>
        [DataMember(Name = "processData", IsRequired = true, EmitDefaultValue = true)]
        public string ProcessData { get; set; }

        /// <summary>
        /// Gets or Sets ProcessType
        /// </summary>
        [DataMember(Name = "processType", IsRequired = true, EmitDefaultValue = true)]
        public string ProcessType { get; set; }

        /// <summary>
        /// Gets or Sets TransactionNumber
        /// </summary>
        [DataMember(Name = "transactionNumber", IsRequired = true, EmitDefaultValue = true)]
        public int TransactionNumber { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // ToString includes ProcessData in full, so the whole payload lands wherever this text
            // is logged.
            var sb = new StringBuilder();
            sb.Append("class FinishTransactionRequest {\n");
            sb.Append("  ClientId: ").Append(ClientId).Append("\n");
            sb.Append("  ProcessData: ").Append(ProcessData).Append("\n");
            sb.Append("  ProcessType: ").Append(ProcessType).Append("\n");
            sb.Append("  TransactionNumber: ").Append(TransactionNumber).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // Member names in the JSON come from the DataMember attributes ("clientId",
            // "processData" and so on). Renaming a C# property does not change what is sent.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so validation never rejects a request built here.
            yield break;
        }
    }
}
