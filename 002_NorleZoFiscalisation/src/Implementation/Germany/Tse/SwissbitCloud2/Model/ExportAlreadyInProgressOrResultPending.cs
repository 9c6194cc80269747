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
    /// ExportAlreadyInProgressOrResultPending
    /// </summary>
    [DataContract(Name = "ExportAlreadyInProgressOrResultPending")]
    public class ExportAlreadyInProgressOrResultPending : IValidatableObject
    {
        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ErrorCodeEnum
        {
            /// <summary>
            /// Enum EEXPORTALREADYINPROGRESS for value: E_EXPORT_ALREADY_IN_PROGRESS
            /// </summary>
            [EnumMember(Value = "E_EXPORT_ALREADY_IN_PROGRESS")]
            EEXPORTALREADYINPROGRESS = 1,

            /// <summary>
            /// Enum EEXPORTRESULTPENDING for value: E_EXPORT_RESULT_PENDING
            /// </summary>
            [EnumMember(Value = "E_EXPORT_RESULT_PENDING")]
            EEXPORTRESULTPENDING = 2        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", IsRequired = true, EmitDefaultValue = true)]
        public ErrorCodeEnum ErrorCode{ get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportAlreadyInProgressOrResultPending" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ExportAlreadyInProgressOrResultPending() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportAlreadyInProgressOrResultPending" /> class.
        /// </summary>
        /// <param name="errorCode">errorCode (required).</param>
        /// <param name="errorMessage">errorMessage (required).</param>
        public ExportAlreadyInProgressOrResultPending(ErrorCodeEnum errorCode = default(ErrorCodeEnum), string errorMessage = default(string))
        {
            // Members start at 1, so default(ErrorCodeEnum) is 0 and matches neither
            // EEXPORTALREADYINPROGRESS nor EEXPORTRESULTPENDING. Callers should pass one of those
            // two explicitly.
            this.ErrorCode = errorCode;

            // to ensure "errorMessage" is required (not null)
            if (errorMessage == null)
            {
                // A null message throws before any other state can be observed. An empty string is
                // accepted.
                throw new ArgumentNullException("errorMessage is a required property for ExportAlreadyInProgressOrResultPending and cannot be null");
            }
            else
            {
                // This null guarantee holds only for this constructor. Deserialization goes
                // through the protected constructor and applies no check.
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
            // ToString lists the C# enum name, for example EEXPORTRESULTPENDING. ToJson writes the
            // EnumMember text, for example "E_EXPORT_RESULT_PENDING".
            var sb = new StringBuilder();
            sb.Append("class ExportAlreadyInProgressOrResultPending {\n");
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
            // Because of StringEnumConverter, ErrorCode is written as its string value. Adding a
            // member therefore needs a matching EnumMember Value, or it is written as its name.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so no validation rule is applied.
            yield break;
        }
    }

}
