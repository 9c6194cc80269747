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
    /// InvalidJobState
    /// </summary>
    [DataContract(Name = "InvalidJobState")]
    public class InvalidJobState : IValidatableObject
    {
        /// <summary>
        /// Defines ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum EJOBSTATEINVALID for E_JOB_STATE_INVALID
            /// </summary>
            [EnumMember(Value = "E_JOB_STATE_INVALID")]
            EJOBSTATEINVALID = 1,
            
        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidJobState" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected InvalidJobState()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidJobState" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode.</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public InvalidJobState(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // The enum's only member is numbered 1, so an omitted errorCode leaves 0, which
            // matches no member. StringEnumConverter then writes it as the number 0 rather than as
            // E_JOB_STATE_INVALID.
            this.ErrorCode = errorCode;
            // to ensure "errorMessage" is required (not null)
            this.ErrorMessage = errorMessage ?? throw new ArgumentNullException("errorMessage is a required property for InvalidJobState and cannot be null");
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
            // The output is a fixed two-field layout. ErrorCode prints as the C# member name
            // (EJOBSTATEINVALID), not as the wire string E_JOB_STATE_INVALID.
            StringBuilder sb = new StringBuilder();
            sb.Append("class InvalidJobState {\n");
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
            // StringEnumConverter on the enum makes ErrorCode appear as its EnumMember string in
            // this JSON.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // This yields no results, so validation always succeeds, and the constructor's null
            // check on errorMessage is the only rule this type enforces.
            yield break;
        }
    }
}
