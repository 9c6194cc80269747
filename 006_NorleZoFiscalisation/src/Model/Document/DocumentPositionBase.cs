using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Represents a position on a document
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(DocumentJsonConverter))]
    public abstract class DocumentPositionBase : DocumentValidationBase
    {
        /// <summary>
        /// Specifies which type the position describes
        /// </summary>
        public abstract DocumentPositionType Type { get; }

        /// <summary>
        /// Counter of the position in the document
        /// </summary>
        public int PositionNumber { get; set; }

        /// <summary>
        /// Reference to a position
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentPositionReference PositionReference { get; set; }

        /// <summary>
        /// Indicates that the position contains a negative quantity.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationPosition { get; set; }

        /// <summary>
        /// Indicates that the Position is deleted
        /// </summary>
        public bool DeletedPosition { get; set; }

        /// <summary>
        /// Creation date of the position.
        /// If no value is given, the current date will be used.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// The date when this position should be assigned to.
        /// If no value is given, the current date will be used.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? AccountingDate { get; set; }

        /// <summary>
        /// Specifies the user opening the cash drawer
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Provides the user handling a transaction
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        /// <summary>
        /// Describes fiscal data only interesting for BI or TSE, any member may be changed or some values may be added by a Core instance.
        /// </summary>
        [JsonProperty("FiscalAdditionalFields", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> FiscalAdditionalFieldsInternal { get; set; }

        /// <summary>
        /// See <see cref="FiscalAdditionalFieldsInternal"/>
        /// </summary>
        [JsonIgnore]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields
        {
            get
            {
                // A new wrapper is built on every read. It reflects the current internal
                // dictionary, or an empty one when that dictionary is null, so callers never
                // receive null. The wrapper shares the internal dictionary and does not copy it.
                return new ReadOnlyDictionary<string, object>(FiscalAdditionalFieldsInternal ?? new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// Inverts/cancels all values of the position
        /// </summary>
        public abstract void Revert();

        /// <summary>
        /// Validates if all money values de-facto contains the given precision
        /// </summary>
        public abstract bool ValidateScale(uint scale);

        #region Overrides

        /// <see cref="IDocumentValidatable.DocumentLevel"/>
        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;

        /// <see cref="Object.ToString"/>
        public override string ToString()
        {
            // The trailing colon is intended for subclasses, which append their own detail after
            // base.ToString().
            return $"{Type}({PositionNumber}):";
        }

        #endregion Overrides

        /// <summary>
        /// Additional fields
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Identifier list (i.e. ItemSerialNumber)
        /// </summary>
        public List<string> ExternalIdentifier { get; set; } = new List<string>();
    }
}
