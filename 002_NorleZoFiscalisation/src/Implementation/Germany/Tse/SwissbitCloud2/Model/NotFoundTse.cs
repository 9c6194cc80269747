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
    /// NotFoundTse
    /// </summary>
    [DataContract(Name = "NotFoundTse")]
    public class NotFoundTse : IValidatableObject
    {
        /// <summary>
        /// Defines ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum ETSENOTFOUND for E_TSE_NOT_FOUND
            /// </summary>
            [EnumMember(Value = "E_TSE_NOT_FOUND")]
            ETSENOTFOUND = 1,
            
        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundTse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected NotFoundTse()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundTse" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode.</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public NotFoundTse(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // ETSENOTFOUND is 1, so an omitted errorCode stores 0, an undefined value that
            // serialises as a number rather than as E_TSE_NOT_FOUND.
            this.ErrorCode = errorCode;
            // to ensure "errorMessage" is required (not null)
            this.ErrorMessage = errorMessage ?? throw new ArgumentNullException("errorMessage is a required property for NotFoundTse and cannot be null");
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
            // The output uses the C# enum name ETSENOTFOUND, which differs from the wire value
            // E_TSE_NOT_FOUND.
            StringBuilder sb = new StringBuilder();
            sb.Append("class NotFoundTse {\n");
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
            // A defined ErrorCode is written as its EnumMember string because StringEnumConverter
            // is applied to the enum.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Validation here never fails. Rejecting a null errorMessage happens only in the
            // constructor.
            yield break;
        }
    }
}
