/*
 * Points from a document to another document, either by its GUID or by the key made of store,
 * terminal, document type and document number. ToString builds a short key text from whichever
 * parts are set, Equals compares the key fields together with id, series, book date, GUID and
 * fiscal number, and ValidateElement requires the full key only when the GUID is empty. Optional
 * values are left out of JSON when null, and FiscalDocumentNumber uses -1 to mean not set.
 */
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    [Serializable]
    public class DocumentReference : DocumentValidationBase, IEquatable<DocumentReference>
    {
        /// <summary>
        /// Has no JSON handling attribute, so it is always written.
        /// </summary>
        public ReferenceType ReferenceType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String StoreNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String TerminalNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentType? DocumentType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String DocumentNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String DocumentNumberSeries { get; set; }

        public Guid DocumentGuid { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String DocumentId { get; set; }

        /// <summary>
        /// If not set, the fiscal document number is used by the relevant fiscalisation system. If it is set (i.e. >=0), this value is forwarded to the fiscalisation system as correction document number.<br />
        /// If not set and there is no fiscal document number, the fiscal system may behave invalid!
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int FiscalDocumentNumber { get; set; } = -1;

        /// <summary>
        /// A DateTimeOffset; the comparison in Equals uses the instant in time, so the same moment
        /// given with different offsets counts as equal.
        /// </summary>
        public DateTimeOffset DocumentBookDate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ReturnReasonType? ReturnReasonType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String ReturnReasonText { get; set; }

        /// <summary>
        /// Joins the parts that are set with ";". Example: store "1", terminal "2" and document
        /// number "100" with a document type give "DT:&lt;type&gt;;SNR:1;TNR:2;DNR:100".
        /// </summary>
        public override string ToString()
        {
            var keyParts = new List<string>();
            if (DocumentType.HasValue)
            {
                keyParts.Add(String.Format("DT:{0}", DocumentType.Value));
            }
            if (!string.IsNullOrEmpty(StoreNumber))
            {
                keyParts.Add("SNR:" + StoreNumber);
            }
            if (!string.IsNullOrEmpty(TerminalNumber))
            {
                keyParts.Add("TNR:" + TerminalNumber);
            }
            if (!string.IsNullOrEmpty(DocumentNumber))
            {
                keyParts.Add("DNR:" + DocumentNumber);
            }
            // The fiscal number is shown only when it is positive and no document number exists,
            // so the values 0 and -1 never appear.
            if (FiscalDocumentNumber > 0)
            {
                if (string.IsNullOrEmpty(DocumentNumber))
                {
                    keyParts.Add(String.Format("FNR:{0}", this.FiscalDocumentNumber));
                }
            }
            // The GUID is used only when no other part was added; a reference holding just a GUID
            // prints "Guid:<guid>".
            if (keyParts.Count == 0)
                keyParts.Add(String.Format("Guid:{0}", this.DocumentGuid));

            return String.Join(";", keyParts.ToArray());
        }

        /// <summary>
        /// Compares nine properties: store, terminal, id, document number, book date, series, type,
        /// GUID and fiscal number. ReferenceType and both return reason fields are not compared.
        /// Strings are compared ordinally with ==, and two nulls count as equal, as do two unset
        /// document types.
        /// </summary>
        public bool Equals(DocumentReference other)
        {
            if (other == null) { return false; }
            else if (ReferenceEquals(this, other)) { return true; }

            else if (StoreNumber != other.StoreNumber) { return false; }
            else if (TerminalNumber != other.TerminalNumber) { return false; }
            else if (DocumentId != other.DocumentId) { return false; }
            else if (DocumentNumber != other.DocumentNumber) { return false; }
            else if (DocumentBookDate != other.DocumentBookDate) { return false; }
            else if (DocumentNumberSeries != other.DocumentNumberSeries) { return false; }
            else if (DocumentType != other.DocumentType) { return false; }
            else if (DocumentGuid != other.DocumentGuid) { return false; }
            else if (FiscalDocumentNumber != other.FiscalDocumentNumber) { return false; }

            return true;
        }

        /// <summary>
        /// References are checked at Header level, not at Position level.
        /// </summary>
        protected override DocumentLevel DocumentLevel { get { return DocumentLevel.Header; } }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var err = new List<DocumentValidationError>();

            // A non-empty GUID skips all key checks, so with a GUID every key field may be empty.
            if (DocumentGuid == Guid.Empty)
            {
                // If the document GUID is empty the complete key of the document needs to be filled
                var keyFieldsMissingErrorText = "Either document guid or the complete document key (StoreNumber, TerminalNumber, DocumentType, DocumentNumber/FiscalDocumentNumber) must be set.";
                if (string.IsNullOrEmpty(this.StoreNumber))
                {
                    err.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "StoreNumber not set. " + keyFieldsMissingErrorText));
                }
                if (string.IsNullOrEmpty(this.TerminalNumber))
                {
                    err.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "TerminalNumber not set. " + keyFieldsMissingErrorText));
                }
                if (this.DocumentType == null)
                {
                    err.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "DocumentType not set. " + keyFieldsMissingErrorText));
                }
                // Passes when either a document number is set or FiscalDocumentNumber is at least
                // 0, so 0 counts as set here even though ToString leaves it out. Each missing key
                // part adds its own error, so up to four errors are possible, all with an empty
                // source.
                if (string.IsNullOrEmpty(this.DocumentNumber) && this.FiscalDocumentNumber < 0)
                {
                    err.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "DocumentNumber/FiscalDocumentNumber not set. " + keyFieldsMissingErrorText));
                }
            }

            return err;
        }
    }
}
