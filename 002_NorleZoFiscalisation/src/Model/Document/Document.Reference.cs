/*
 * Identifies another document either by its guid or by a key made of store, terminal, type and
 * document or fiscal number. ToString builds a short label from whichever key parts are set, and
 * Equals compares the identifying fields one by one. ValidateElement demands the full key only
 * when no guid is given. DocumentPositionReference derives from this class to point to a single
 * position.
 */
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    [Serializable]
    public class DocumentReference : DocumentValidationBase, IEquatable<DocumentReference>
    {
        public ReferenceType ReferenceType { get; set; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StoreNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentType? DocumentType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumberSeries { get; set; }

        public Guid DocumentGuid { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentId { get; set; }

        public DateTimeOffset DocumentBookDate { get; set; }

        /// <summary>
        /// -1 marks an unset fiscal number: ToString shows the number only when it is above 0,
        /// while validation accepts 0 or more as set.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int FiscalDocumentNumber { get; set; } = -1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ReturnReasonType? ReturnReasonType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ReturnReasonText { get; set; }

        /// <summary>
        /// Parts are joined with ";" in the order type, store, terminal, document number; for
        /// example, store "12" and number "A7" give "SNR:12;DNR:A7".
        /// </summary>
        public override string ToString()
        {
            var data = new List<string>();

            if (DocumentType != null)
                data.Add(string.Format("DT:{0}", DocumentType));
            if (!string.IsNullOrEmpty(StoreNumber))
                data.Add("SNR:" + StoreNumber);
            if (!string.IsNullOrEmpty(TerminalNumber))
                data.Add("TNR:" + TerminalNumber);
            if (!string.IsNullOrEmpty(DocumentNumber))
                data.Add("DNR:" + DocumentNumber);
            // The fiscal number is shown only when no document number is set, and the guid only
            // when no other part was added.
            if (FiscalDocumentNumber > 0 && string.IsNullOrEmpty(DocumentNumber))
                data.Add(string.Format("FNR:{0}", FiscalDocumentNumber));
            if (data.Count == 0)
                data.Add(string.Format("Guid:{0}", DocumentGuid));

            return string.Join(";", data.ToArray());
        }

        /// <summary>
        /// Returns false at the first differing field. ReferenceType, ReturnReasonType and
        /// ReturnReasonText take no part, so references that differ only in those fields are equal;
        /// string fields compare by value, and null equals only null.
        /// </summary>
        public bool Equals(DocumentReference other)
        {
            // The cast to object makes this a plain reference check against null.
            if ((object)other == null)
                return false;

            if (object.ReferenceEquals(this, other))
                return true;

            if (StoreNumber != other.StoreNumber)
                return false;

            if (TerminalNumber != other.TerminalNumber)
                return false;

            if (DocumentId != other.DocumentId)
                return false;

            if (DocumentNumber != other.DocumentNumber)
                return false;

            if (DocumentBookDate != other.DocumentBookDate)
                return false;

            if (DocumentNumberSeries != other.DocumentNumberSeries)
                return false;

            if (DocumentType != other.DocumentType)
                return false;

            if (DocumentGuid != other.DocumentGuid)
                return false;

            if (FiscalDocumentNumber != other.FiscalDocumentNumber)
                return false;

            return true;
        }

        protected override DocumentLevel DocumentLevel
        {
            get { return DocumentLevel.Header; }
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            // An empty guid switches to the key checks, and each missing part gets its own error;
            // a reference with only StoreNumber set yields three errors.
            if (DocumentGuid == Guid.Empty)
            {
                string documentKeyMessage = "Either document guid or the complete document key (StoreNumber, TerminalNumber, DocumentType, DocumentNumber/FiscalDocumentNumber) must be set.";

                if (string.IsNullOrEmpty(StoreNumber))
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "StoreNumber not set. " + documentKeyMessage));
                if (string.IsNullOrEmpty(TerminalNumber))
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "TerminalNumber not set. " + documentKeyMessage));
                if (DocumentType == null)
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "DocumentType not set. " + documentKeyMessage));
                // Either a document number or a fiscal number of 0 or more satisfies the last part
                // of the key.
                if (string.IsNullOrEmpty(DocumentNumber) && FiscalDocumentNumber < 0)
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "DocumentNumber/FiscalDocumentNumber not set. " + documentKeyMessage));
            }

            return result;
        }
    }
}
