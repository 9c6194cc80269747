using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Common.Utilities;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// used as base for all document positions
    /// </summary>
    [JsonConverter(typeof(DocumentJsonConverter))]
    [Serializable]
    public abstract class DocumentPositionBase : DocumentValidationBase
    {
        public abstract DocumentPositionType Type { get; }

        public int PositionNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentPositionReference PositionReference { get; set; }

        /// <summary>
        /// Has this position is cancelation position
        /// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationPosition { get; set; }


        /// <summary>
        /// Keys are matched case-insensitively, so key lookups ignore case.
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        public List<string> ExternalIdentifier { get; set; } = new List<string>();


        /// <summary>
        /// Used to define the fiscal system specific additional properties
        /// that should printed in a special place (mostly in fiscalization protocol)
        /// </summary>
		[JsonProperty("FiscalAdditionalFields", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> FiscalAdditionalFieldsInternal { get; set; }

        /// <summary>
        /// Used to define the fiscal system specific additional properties
        /// that should printed in a special place (mostly in fiscalization protocol)
        /// </summary>
        [JsonIgnore]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields
        {
            get
            {
                // Wraps a fresh empty dictionary when the internal one is null, so readers never
                // get null; the wrapper is read-only, but changes to the internal dictionary show
                // through it.
                return new ReadOnlyDictionary<string, object>(FiscalAdditionalFieldsInternal ?? new Dictionary<string, object>());
            }
        }
        protected override DocumentLevel DocumentLevel
        {
            get
            {
                return DocumentLevel.Position;
            }
        }

        /// <summary>
        /// Each position type decides which of its amounts change sign on reversal.
        /// </summary>
        public abstract void Revert();

        /// <summary>
        /// True when the position's amounts pass the scale check for the given number of decimal
        /// places.
        /// </summary>
        public abstract bool ValidateScale(uint scale);

        public override string ToString()
        {
            return $"{Type}({PositionNumber}):";
        }
    }
}
