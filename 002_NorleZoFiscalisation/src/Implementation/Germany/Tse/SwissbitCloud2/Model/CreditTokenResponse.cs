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
    /// CreditTokenResponse
    /// </summary>
    [DataContract(Name = "CreditTokenResponse")]
    public class CreditTokenResponse : IValidatableObject
    {
        /// <summary>
        /// Gets or Sets State
        /// </summary>
        [DataMember(Name = "state", IsRequired = true, EmitDefaultValue = true)]
        public CreditTokenState State { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="CreditTokenResponse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected CreditTokenResponse() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="CreditTokenResponse" /> class.
        /// </summary>
        /// <param name="state">state (required) (default to CreditTokenState.Active).</param>
        /// <param name="validProductTypes">validProductTypes (required).</param>
        /// <param name="remainingTses">remainingTses (required).</param>
        /// <param name="creditClientId">creditClientId (required).</param>
        /// <param name="metadata">metadata (required).</param>
        public CreditTokenResponse(CreditTokenState state = CreditTokenState.Active, List<string> validProductTypes = default(List<string>), int remainingTses = default(int), string creditClientId = default(string), string metadata = default(string))
        {
            // State is an enum and is never null-checked. When omitted it takes the parameter
            // default Active, not the enum's zero value.
            this.State = state;

            // to ensure "validProductTypes" is required (not null)
            if (validProductTypes == null)
            {
                // Throwing here stops construction, so no half-filled instance escapes. The string
                // passed is the single argument of ArgumentNullException.
                throw new ArgumentNullException("validProductTypes is a required property for CreditTokenResponse and cannot be null");
            }
            else
            {
                // The list is stored as given, so later changes by the caller show through this
                // property. An empty list passes the check.
                this.ValidProductTypes = validProductTypes;
            }
            // Being an int, RemainingTses cannot be null. An omitted argument silently becomes 0,
            // which this constructor accepts.
            this.RemainingTses = remainingTses;

            // to ensure "creditClientId" is required (not null)
            if (creditClientId == null)
            {
                throw new ArgumentNullException("creditClientId is a required property for CreditTokenResponse and cannot be null");
            }
            else
            {
                this.CreditClientId = creditClientId;
            }

            // to ensure "metadata" is required (not null)
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata is a required property for CreditTokenResponse and cannot be null");
            }
            else
            {
                this.Metadata = metadata;
            }

        }

        /// <summary>
        /// Gets or Sets ValidProductTypes
        /// </summary>
        [DataMember(Name = "validProductTypes", IsRequired = true, EmitDefaultValue = true)]
        public List<string> ValidProductTypes { get; set; }

        /// <summary>
        /// Gets or Sets RemainingTses
        /// </summary>
        [DataMember(Name = "remainingTses", IsRequired = true, EmitDefaultValue = true)]
        public int RemainingTses { get; set; }

        /// <summary>
        /// Gets or Sets CreditClientId
        /// </summary>
        [DataMember(Name = "creditClientId", IsRequired = true, EmitDefaultValue = true)]
        public string CreditClientId { get; set; }

        /// <summary>
        /// Gets or Sets Metadata
        /// </summary>
        [DataMember(Name = "metadata", IsRequired = true, EmitDefaultValue = true)]
        public string Metadata { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // These null checks apply only to this constructor. Newtonsoft.Json uses the protected
            // parameterless constructor, so deserialized instances can hold null in any of these
            // members.
            var sb = new StringBuilder();
            sb.Append("class CreditTokenResponse {\n");
            sb.Append("  State: ").Append(State).Append("\n");
            // StringBuilder.Append(object) calls List<string>.ToString(), which prints the list's
            // type name, not its items. Use ToJson to see the contents.
            sb.Append("  ValidProductTypes: ").Append(ValidProductTypes).Append("\n");
            sb.Append("  RemainingTses: ").Append(RemainingTses).Append("\n");
            sb.Append("  CreditClientId: ").Append(CreditClientId).Append("\n");
            sb.Append("  Metadata: ").Append(Metadata).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // Because the class carries DataContract, Newtonsoft.Json writes only DataMember
            // properties, under their lower-camel names. EmitDefaultValue = true means nulls and
            // zeros are written, not dropped.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are enforced here, so Validator always reports the instance valid, whatever
            // the property values are.
            yield break;
        }
    }
}
