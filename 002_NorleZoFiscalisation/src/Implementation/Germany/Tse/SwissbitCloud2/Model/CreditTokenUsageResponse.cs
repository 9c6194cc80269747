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
    /// CreditTokenUsageResponse
    /// </summary>
    [DataContract(Name = "CreditTokenUsageResponse")]
    public class CreditTokenUsageResponse : IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreditTokenUsageResponse" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected CreditTokenUsageResponse() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="CreditTokenUsageResponse" /> class.
        /// </summary>
        /// <param name="createdTses">createdTses (required).</param>
        /// <param name="activeTses">activeTses (required).</param>
        /// <param name="deactivatedTses">deactivatedTses (required).</param>
        public CreditTokenUsageResponse(List<TseVendorItem> createdTses = default(List<TseVendorItem>), List<TseUsageItem> activeTses = default(List<TseUsageItem>), List<TseVendorItem> deactivatedTses = default(List<TseVendorItem>))
        {

            // to ensure "createdTses" is required (not null)
            if (createdTses == null)
            {
                // All three lists are checked in declaration order. The first null one throws, and
                // the lists after it are not inspected.
                throw new ArgumentNullException("createdTses is a required property for CreditTokenUsageResponse and cannot be null");
            }
            else
            {
                // The list reference is kept, not copied. An empty list is allowed and means no
                // entries of that kind.
                this.CreatedTses = createdTses;
            }

            // to ensure "activeTses" is required (not null)
            if (activeTses == null)
            {
                // This list holds TseUsageItem, while the created and deactivated lists hold
                // TseVendorItem. Keep the element types matched to the "activeTses" member when
                // mapping JSON.
                throw new ArgumentNullException("activeTses is a required property for CreditTokenUsageResponse and cannot be null");
            }
            else
            {
                this.ActiveTses = activeTses;
            }

            // to ensure "deactivatedTses" is required (not null)
            if (deactivatedTses == null)
            {
                throw new ArgumentNullException("deactivatedTses is a required property for CreditTokenUsageResponse and cannot be null");
            }
            else
            {
                this.DeactivatedTses = deactivatedTses;
            }
        }

        /// <summary>
        /// Gets or Sets CreatedTses
        /// </summary>
        [DataMember(Name = "createdTses", IsRequired = true, EmitDefaultValue = true)]
        public List<TseVendorItem> CreatedTses { get; set; }

        /// <summary>
        /// Gets or Sets ActiveTses
        /// </summary>
        [DataMember(Name = "activeTses", IsRequired = true, EmitDefaultValue = true)]
        public List<TseUsageItem> ActiveTses { get; set; }

        /// <summary>
        /// Gets or Sets DeactivatedTses
        /// </summary>
        [DataMember(Name = "deactivatedTses", IsRequired = true, EmitDefaultValue = true)]
        public List<TseVendorItem> DeactivatedTses { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Only the public constructor guarantees non-null lists. Instances built by JSON
            // deserialization through the protected constructor may carry nulls here.
            var sb = new StringBuilder();
            sb.Append("class CreditTokenUsageResponse {\n");
            // Each list prints as its type name, because List<T> does not override ToString. Item
            // details only appear through ToJson.
            sb.Append("  CreatedTses: ").Append(CreatedTses).Append("\n");
            sb.Append("  ActiveTses: ").Append(ActiveTses).Append("\n");
            sb.Append("  DeactivatedTses: ").Append(DeactivatedTses).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() {
            // Output is indented JSON whose member names come from the DataMember attributes, not
            // from the C# property names.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Always yields nothing, so validation never fails for this type.
            yield break;
        }
    }
}
