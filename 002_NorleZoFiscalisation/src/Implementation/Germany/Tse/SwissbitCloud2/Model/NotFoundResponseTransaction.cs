using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using FileParameter = RestSharp.FileParameter;
using OpenAPIDateConverter = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Client.OpenAPIDateConverter;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// NotFoundResponseTransaction
    /// </summary>
    [DataContract(Name = "NotFoundResponseTransaction")]
    public class NotFoundResponseTransaction : IValidatableObject
    {
        /// <summary>
        /// Defines ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum ENOLASTTRANSACTIONRESPONSE for E_NO_LAST_TRANSACTION_RESPONSE
            /// </summary>
            [EnumMember(Value = "E_NO_LAST_TRANSACTION_RESPONSE")]
            ENOLASTTRANSACTIONRESPONSE = 1,
            
        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundResponseTransaction" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected NotFoundResponseTransaction()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundResponseTransaction" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode.</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public NotFoundResponseTransaction(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // ENOLASTTRANSACTIONRESPONSE is numbered 1, so the default argument value of 0 is not
            // a member. It serialises as the number 0 instead of E_NO_LAST_TRANSACTION_RESPONSE.
            this.ErrorCode = errorCode;
            // to ensure "errorMessage" is required (not null)
            this.ErrorMessage = errorMessage ?? throw new ArgumentNullException("errorMessage is a required property for NotFoundResponseTransaction and cannot be null");
        }

        /// <summary>
        /// Gets or Sets ErrorMessage
        /// </summary>
        [DataMember(Name = "errorMessage", IsRequired = true, EmitDefaultValue = true)]
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // The enum prints under its C# member name here, not under the EnumMember string the
            // service sends.
            StringBuilder sb = new StringBuilder();
            sb.Append("class NotFoundResponseTransaction {\n");
            sb.Append("  ErrorCode: ").Append(ErrorCode).Append("\n");
            sb.Append("  ErrorMessage: ").Append(ErrorMessage).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // StringEnumConverter on the enum makes a defined ErrorCode serialise as
            // E_NO_LAST_TRANSACTION_RESPONSE.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // This yields nothing, so DataAnnotations validation always succeeds, and the
            // constructor's null check on errorMessage is the only enforced rule.
            yield break;
        }
    }
}
