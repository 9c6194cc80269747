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
    /// NotFoundCreditToken
    /// </summary>
    [DataContract(Name = "NotFoundCreditToken")]
    public class NotFoundCreditToken : IValidatableObject
    {
        /// <summary>
        /// Defines ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum ECREDITTOKENNOTFOUND for E_CREDIT_TOKEN_NOT_FOUND
            /// </summary>
            [EnumMember(Value = "E_CREDIT_TOKEN_NOT_FOUND")]
            ECREDITTOKENNOTFOUND = 1,
            
        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundCreditToken" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected NotFoundCreditToken()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundCreditToken" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode.</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public NotFoundCreditToken(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // The single enum member is 1, so the default errorCode of 0 is not a defined value.
            // Callers should pass ECREDITTOKENNOTFOUND explicitly, or the serialised code is the
            // number 0.
            this.ErrorCode = errorCode;
            // to ensure "errorMessage" is required (not null)
            this.ErrorMessage = errorMessage ?? throw new ArgumentNullException("errorMessage is a required property for NotFoundCreditToken and cannot be null");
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
            // ErrorCode appears here under its C# name (ECREDITTOKENNOTFOUND), not as the
            // E_CREDIT_TOKEN_NOT_FOUND string used on the wire.
            StringBuilder sb = new StringBuilder();
            sb.Append("class NotFoundCreditToken {\n");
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
            // The enum serialises through StringEnumConverter, so a defined ErrorCode is written
            // as its EnumMember value. An undefined 0 is written as a number.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No property checks run here, so validation always reports success. A null
            // errorMessage is caught only by the constructor.
            yield break;
        }
    }
}
