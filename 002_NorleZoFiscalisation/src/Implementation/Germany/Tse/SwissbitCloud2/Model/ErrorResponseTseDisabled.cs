using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model {
    /// <summary>
    /// ErrorResponseTseDisabled
    /// </summary>
    [DataContract(Name = "ErrorResponseTseDisabled")]
    public class ErrorResponseTseDisabled : IValidatableObject
    {
        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum ETSEDISABLED for value: E_TSE_DISABLED
            /// </summary>
            [EnumMember(Value = "E_TSE_DISABLED")]
            ETSEDISABLED = 1        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode{ get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResponseTseDisabled" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ErrorResponseTseDisabled() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResponseTseDisabled" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode (required).</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public ErrorResponseTseDisabled(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // No member of ErrorCodeEnum has the value 0. Relying on the parameter default stores
            // 0, so callers should pass ETSEDISABLED explicitly.
            this.ErrorCode = errorCode;

            // to ensure "errorMessage" is required (not null)
            if (errorMessage == null)
            {
                // ErrorCode is assigned before this check. It does not matter, because a throw
                // discards the whole instance.
                throw new ArgumentNullException("errorMessage is a required property for ErrorResponseTseDisabled and cannot be null");
            }
            else
            {
                // An empty string passes. Only null is rejected.
                this.ErrorMessage = errorMessage;
            }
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
            // This check is skipped when JSON is deserialized, since Newtonsoft.Json calls the
            // protected constructor instead.
            var sb = new StringBuilder();
            sb.Append("class ErrorResponseTseDisabled {\n");
            // The enum prints through Enum.ToString, so this shows ETSEDISABLED, not the wire text
            // E_TSE_DISABLED that StringEnumConverter writes.
            sb.Append("  ErrorCode: ").Append(ErrorCode).Append("\n");
            sb.Append("  ErrorMessage: ").Append(ErrorMessage).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // StringEnumConverter on the enum makes ErrorCode serialize as its EnumMember string,
            // such as "E_TSE_DISABLED", rather than a number.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so the instance is always reported valid.
            yield break;
        }
    }

}
