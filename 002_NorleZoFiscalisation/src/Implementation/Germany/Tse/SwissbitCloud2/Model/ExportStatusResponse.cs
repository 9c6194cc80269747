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
    /// ExportStatusResponse
    /// </summary>
    [DataContract(Name = "ExportStatusResponse")]
    public class ExportStatusResponse : IValidatableObject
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
            ETSEDISABLED = 1,

            /// <summary>
            /// Enum EINTERNALSERVERERROR for value: E_INTERNAL_SERVER_ERROR
            /// </summary>
            [EnumMember(Value = "E_INTERNAL_SERVER_ERROR")]
            EINTERNALSERVERERROR = 2        }

        /// <summary>
        /// Gets or Sets ErrorCode
        /// </summary>
        [DataMember(Name = "errorCode", EmitDefaultValue = true)]
        public ErrorCodeEnum? ErrorCode{ get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportStatusResponse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ExportStatusResponse() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportStatusResponse" /> class.
        /// </summary>
        /// <param name="errorMessage">errorMessage.</param>
        /// <param name="id">id (required).</param>
        /// <param name="createdAt">createdAt (required).</param>
        /// <param name="status">status (required) (default to AsyncJobStatus.Pending).</param>
        /// <param name="downloadUrl">downloadUrl.</param>
        /// <param name="filename">filename (required).</param>
        /// <param name="errorCode">errorCode.</param>
        public ExportStatusResponse(string errorMessage = default(string), string id = default(string), int createdAt = default(int), AsyncJobStatus status = AsyncJobStatus.Pending, string downloadUrl = default(string), string filename = default(string), ErrorCodeEnum? errorCode = default(ErrorCodeEnum?))
        {
            // to ensure "id" is required (not null)
            if (id == null)
            {
                // Only id and filename are null-checked. errorMessage, downloadUrl and errorCode
                // are optional and may stay null.
                throw new ArgumentNullException("id is a required property for ExportStatusResponse and cannot be null");
            }
            else
            {
                this.Id = id;
            }
            // CreatedAt is an int with no range check, so an omitted value is stored as 0.
            this.CreatedAt = createdAt;
            // Status defaults to AsyncJobStatus.Pending when the argument is omitted, not to the
            // enum's zero value.
            this.Status = status;
            // to ensure "filename" is required (not null)
            if (filename == null)
            {
                // Reaching here means id has already been assigned. The throw still discards the
                // whole instance.
                throw new ArgumentNullException("filename is a required property for ExportStatusResponse and cannot be null");
            }
            else
            {
                this.Filename = filename;
            }
            // The optional members are assigned without checks, so null is kept as is. Because
            // EmitDefaultValue = true, nulls are written as JSON null rather than dropped.
            this.ErrorMessage = errorMessage;
            this.DownloadUrl = downloadUrl;
            // ErrorCode is nullable, so null means no error code was given. It is written as null
            // in JSON, not as a number.
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets or Sets ErrorMessage
        /// </summary>
        [DataMember(Name = "errorMessage", EmitDefaultValue = true)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [DataMember(Name = "id", IsRequired = true, EmitDefaultValue = true)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or Sets CreatedAt
        /// </summary>
        [DataMember(Name = "createdAt", IsRequired = true, EmitDefaultValue = true)]
        public int CreatedAt { get; set; }

        /// <summary>
        /// Gets or Sets Status
        /// </summary>
        [DataMember(Name = "status", IsRequired = true, EmitDefaultValue = true)]
        public AsyncJobStatus Status { get; set; }

        /// <summary>
        /// Gets or Sets DownloadUrl
        /// </summary>
        [DataMember(Name = "downloadUrl", EmitDefaultValue = true)]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Gets or Sets Filename
        /// </summary>
        [DataMember(Name = "filename", IsRequired = true, EmitDefaultValue = true)]
        public string Filename { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null optional members print as an empty value after their label, since
            // StringBuilder.Append ignores null.
            var sb = new StringBuilder();
            sb.Append("class ExportStatusResponse {\n");
            sb.Append("  ErrorMessage: ").Append(ErrorMessage).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  CreatedAt: ").Append(CreatedAt).Append("\n");
            sb.Append("  Status: ").Append(Status).Append("\n");
            sb.Append("  DownloadUrl: ").Append(DownloadUrl).Append("\n");
            sb.Append("  Filename: ").Append(Filename).Append("\n");
            // A null ErrorCode appends nothing. A set one prints its C# name, such as
            // EINTERNALSERVERERROR, not the wire string.
            sb.Append("  ErrorCode: ").Append(ErrorCode).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // Newtonsoft.Json writes members in property order, so ErrorCode comes before the
            // others in JSON, though ToString prints it last.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so a response is never flagged invalid, even when Id or
            // Filename is null after deserialization.
            yield break;
        }
    }

}
