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
    /// ProductTypeUsage
    /// </summary>
    [DataContract(Name = "ProductTypeUsage")]
    public class ProductTypeUsage : IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductTypeUsage" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ProductTypeUsage()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductTypeUsage" /> class.
        /// </summary>
        /// <param name="mode">mode (required).</param>
        /// <param name="billingPeriodMonths">billingPeriodMonths (required).</param>
        /// <param name="signaturesCurrentMonth">signaturesCurrentMonth (required).</param>
        /// <param name="signatureDuration">signatureDuration (required).</param>
        /// <param name="signatureLimit">signatureLimit.</param>
        /// <param name="signaturesRemainingUntilNextLimit">signaturesRemainingUntilNextLimit (required).</param>
        /// <param name="topUpAmount">topUpAmount.</param>
        /// <param name="topUpsCurrentMonth">topUpsCurrentMonth (required).</param>
        /// <param name="slowdownActive">slowdownActive (required).</param>
        /// <param name="slowdownInactiveSignatureDuration">slowdownInactiveSignatureDuration (required).</param>
        /// <param name="slowdownActiveSignatureDuration">slowdownActiveSignatureDuration (required).</param>
        public ProductTypeUsage(ProductTypeMode mode = default(ProductTypeMode), int billingPeriodMonths = default(int), int signaturesCurrentMonth = default(int), int signatureDuration = default(int), int? signatureLimit = default(int?), int? signaturesRemainingUntilNextLimit = default(int?), int? topUpAmount = default(int?), int? topUpsCurrentMonth = default(int?), bool? slowdownActive = default(bool?), int? slowdownInactiveSignatureDuration = default(int?), int? slowdownActiveSignatureDuration = default(int?))
        {
            // Mode, BillingPeriodMonths, SignaturesCurrentMonth and SignatureDuration are value
            // types stored unchecked. Omitting one keeps the type default, for example 0 for the
            // ints, with no error.
            this.Mode = mode;
            this.BillingPeriodMonths = billingPeriodMonths;
            this.SignaturesCurrentMonth = signaturesCurrentMonth;
            // The nullable ints and bool below must be non-null or the constructor throws. This
            // holds even for signatureLimit and topUpAmount, which the parameter docs do not mark
            // as required, so the checks are stricter than those docs.
            this.SignatureDuration = signatureDuration;
            // to ensure "signatureLimit" is required (not null)
            this.SignatureLimit = signatureLimit ?? throw new ArgumentNullException("signatureLimit is a required property for ProductTypeUsage and cannot be null");
            // to ensure "signaturesRemainingUntilNextLimit" is required (not null)
            this.SignaturesRemainingUntilNextLimit = signaturesRemainingUntilNextLimit ?? throw new ArgumentNullException("signaturesRemainingUntilNextLimit is a required property for ProductTypeUsage and cannot be null");
            // to ensure "topUpAmount" is required (not null)
            this.TopUpAmount = topUpAmount ?? throw new ArgumentNullException("topUpAmount is a required property for ProductTypeUsage and cannot be null");
            // to ensure "topUpsCurrentMonth" is required (not null)
            this.TopUpsCurrentMonth = topUpsCurrentMonth ?? throw new ArgumentNullException("topUpsCurrentMonth is a required property for ProductTypeUsage and cannot be null");
            // to ensure "slowdownActive" is required (not null)
            this.SlowdownActive = slowdownActive ?? throw new ArgumentNullException("slowdownActive is a required property for ProductTypeUsage and cannot be null");
            // to ensure "slowdownInactiveSignatureDuration" is required (not null)
            this.SlowdownInactiveSignatureDuration = slowdownInactiveSignatureDuration ?? throw new ArgumentNullException("slowdownInactiveSignatureDuration is a required property for ProductTypeUsage and cannot be null");
            // to ensure "slowdownActiveSignatureDuration" is required (not null)
            this.SlowdownActiveSignatureDuration = slowdownActiveSignatureDuration ?? throw new ArgumentNullException("slowdownActiveSignatureDuration is a required property for ProductTypeUsage and cannot be null");
        }

        /// <summary>
        /// Gets or Sets BillingPeriodMonths
        /// </summary>
        [DataMember(Name = "billingPeriodMonths", IsRequired = true, EmitDefaultValue = true)]
        public int BillingPeriodMonths { get; set; }

        /// <summary>
        /// Gets or Sets SignaturesCurrentMonth
        /// </summary>
        [DataMember(Name = "signaturesCurrentMonth", IsRequired = true, EmitDefaultValue = true)]
        public int SignaturesCurrentMonth { get; set; }

        /// <summary>
        /// Gets or Sets SignatureDuration
        /// </summary>
        [DataMember(Name = "signatureDuration", IsRequired = true, EmitDefaultValue = true)]
        public int SignatureDuration { get; set; }

        /// <summary>
        /// Gets or Sets SignatureLimit
        /// </summary>
        [DataMember(Name = "signatureLimit", IsRequired = true, EmitDefaultValue = true)]
        public int? SignatureLimit { get; set; }

        /// <summary>
        /// Gets or Sets SignaturesRemainingUntilNextLimit
        /// </summary>
        [DataMember(Name = "signaturesRemainingUntilNextLimit", IsRequired = true, EmitDefaultValue = true)]
        public int? SignaturesRemainingUntilNextLimit { get; set; }

        /// <summary>
        /// Gets or Sets TopUpAmount
        /// </summary>
        [DataMember(Name = "topUpAmount", IsRequired = true, EmitDefaultValue = true)]
        public int? TopUpAmount { get; set; }

        /// <summary>
        /// Gets or Sets TopUpsCurrentMonth
        /// </summary>
        [DataMember(Name = "topUpsCurrentMonth", IsRequired = true, EmitDefaultValue = true)]
        public int? TopUpsCurrentMonth { get; set; }

        /// <summary>
        /// Gets or Sets SlowdownActive
        /// </summary>
        [DataMember(Name = "slowdownActive", IsRequired = true, EmitDefaultValue = true)]
        public bool? SlowdownActive { get; set; }

        /// <summary>
        /// Gets or Sets SlowdownInactiveSignatureDuration
        /// </summary>
        [DataMember(Name = "slowdownInactiveSignatureDuration", IsRequired = true, EmitDefaultValue = true)]
        public int? SlowdownInactiveSignatureDuration { get; set; }

        /// <summary>
        /// Gets or Sets SlowdownActiveSignatureDuration
        /// </summary>
        [DataMember(Name = "slowdownActiveSignatureDuration", IsRequired = true, EmitDefaultValue = true)]
        public int? SlowdownActiveSignatureDuration { get; set; }
        /// <summary>
        /// Gets or Sets Mode
        /// </summary>
        [DataMember(Name = "mode", IsRequired = true, EmitDefaultValue = true)]
        public ProductTypeMode Mode { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Fields are listed in this fixed order. Null nullable values append nothing after
            // their label.
            StringBuilder sb = new StringBuilder();
            sb.Append("class ProductTypeUsage {\n");
            sb.Append("  Mode: ").Append(Mode).Append("\n");
            sb.Append("  BillingPeriodMonths: ").Append(BillingPeriodMonths).Append("\n");
            sb.Append("  SignaturesCurrentMonth: ").Append(SignaturesCurrentMonth).Append("\n");
            sb.Append("  SignatureDuration: ").Append(SignatureDuration).Append("\n");
            // A null SignatureLimit or SignaturesRemainingUntilNextLimit shows as an empty value
            // here, not as 0.
            sb.Append("  SignatureLimit: ").Append(SignatureLimit).Append("\n");
            sb.Append("  SignaturesRemainingUntilNextLimit: ").Append(SignaturesRemainingUntilNextLimit).Append("\n");
            sb.Append("  TopUpAmount: ").Append(TopUpAmount).Append("\n");
            sb.Append("  TopUpsCurrentMonth: ").Append(TopUpsCurrentMonth).Append("\n");
            // SlowdownActive prints as True or False through bool.ToString, or as nothing when it
            // is null.
            sb.Append("  SlowdownActive: ").Append(SlowdownActive).Append("\n");
            sb.Append("  SlowdownInactiveSignatureDuration: ").Append(SlowdownInactiveSignatureDuration).Append("\n");
            sb.Append("  SlowdownActiveSignatureDuration: ").Append(SlowdownActiveSignatureDuration).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serialisation uses Newtonsoft with indentation. Because EmitDefaultValue is true,
            // nulls and zeros in the nullable fields are still written out.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No range or consistency checks run. For example, SignaturesCurrentMonth above
            // SignatureLimit, or a negative duration, still passes validation.
            yield break;
        }
    }
}
