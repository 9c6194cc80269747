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
    /// NotFoundResponseJob
    /// </summary>
    [DataContract(Name = "NotFoundResponseJob")]
    public class NotFoundResponseJob : IValidatableObject
    {
        /// <summary>
        /// Defines ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum EJOBNOTFOUND for E_JOB_NOT_FOUND
            /// </summary>
            [EnumMember(Value = "E_JOB_NOT_FOUND")]
            EJOBNOTFOUND = 1,
            
        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundResponseJob" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected NotFoundResponseJob()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundResponseJob" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode.</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public NotFoundResponseJob(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // The default errorCode is 0 while EJOBNOTFOUND is 1. Leaving the argument out
            // therefore produces an undefined code, which StringEnumConverter emits as 0.
            this.ErrorCode = errorCode;
            // to ensure "errorMessage" is required (not null)
            this.ErrorMessage = errorMessage ?? throw new ArgumentNullException("errorMessage is a required property for NotFoundResponseJob and cannot be null");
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
            // ErrorCode prints as the C# name EJOBNOTFOUND, not as the JSON value E_JOB_NOT_FOUND.
            StringBuilder sb = new StringBuilder();
            sb.Append("class NotFoundResponseJob {\n");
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
            // ErrorCode goes out as its EnumMember string when it is defined, because the
            // converter is attached to the enum type.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // This never yields a result, so validation cannot fail for this type. Only the
            // constructor rejects a null errorMessage.
            yield break;
        }
    }
}
