/*
 * Identifies a referenced document either by its Guid or by a key of store, terminal, document
 * type and document or fiscal number. ToString builds a short key text, and Equals compares the
 * key fields one by one. Validation accepts a non-empty DocumentGuid alone but otherwise demands
 * every key part. The protected helpers and the message template are shared with subclasses, which
 * choose which helpers to call, and each error carries the level returned by the overridable
 * DocumentLevel.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using NorleZo.Common.Validation;

    [Serializable()]
    public class DocumentReference : DocumentValidationBase, IEquatable<DocumentReference>
    {
        /// <summary>
        /// Gets/Sets type of reference (article, text, etc.)
        /// </summary>
        /// <value>
        /// <c>TypeOfReference</c>.
        /// </value>
        public ReferenceType ReferenceType { get; set; }

        /// <summary>
        /// Gets/Sets store identifier
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string StoreNumber { get; set; }
        
        /// <summary>
        /// Gets/Sets terminal identifier
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TerminalNumber { get; set; }
        
        /// <summary>
        /// Gets/Sets document type
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentType? DocumentType { get; set; }
        
        /// <summary>
        /// Gets/Sets document number
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the document number series.
        /// </summary>
        /// <value>
        /// The document number series.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentNumberSeries { get; set; }
        
        /// <summary>
        /// Gets/Sets document guid
        /// </summary>
        public Guid DocumentGuid { get; set; }
        
        /// <summary>
        /// Gets/Sets document identifier
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentId { get; set; }
        
        /// <summary>
        /// Gets/Sets document date
        /// </summary>
        public DateTimeOffset DocumentBookDate { get; set; }

        /// <summary>
        /// Return reason code
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ReturnReasonType? ReturnReasonType { get; set; }

        /// <summary>
        /// Free text of return reason
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ReturnReasonText { get; set; }

        /// <summary>
        /// Gets/Sets fiscal document number (given by hardware ECR)
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int FiscalDocumentNumber { get; set; } = -1;

        /// <summary>
        /// Joins the parts that are set with ";". For example, DocumentType X, StoreNumber "12",
        /// TerminalNumber "3", no DocumentNumber and FiscalDocumentNumber 57 give
        /// "DT:X;SNR:12;TNR:3;FNR:57".
        /// </summary>
        public override string ToString()
        {
            List<string> keyParts = new List<string>();
            if (this.DocumentType.HasValue)
            {
                keyParts.Add($"DT:{DocumentType.Value}");
            }

            if (!string.IsNullOrEmpty(this.StoreNumber))
            {
                keyParts.Add("SNR:" + this.StoreNumber);
            }

            if (!string.IsNullOrEmpty(this.TerminalNumber))
            {
                keyParts.Add("TNR:" + this.TerminalNumber);
            }

            if (!string.IsNullOrEmpty(this.DocumentNumber))
            {
                keyParts.Add("DNR:" + this.DocumentNumber);
            }

            // The fiscal number is shown only when it is positive and there is no DocumentNumber.
            // The default -1 and the value 0 never appear.
            if (this.FiscalDocumentNumber > 0 && string.IsNullOrEmpty(this.DocumentNumber))
            {
                keyParts.Add($"FNR:{FiscalDocumentNumber}");
            }

            // The Guid is shown only as a fallback when no key part was added, so a set Guid is
            // hidden whenever any key part exists.
            if (keyParts.Count == 0)
            {
                keyParts.Add($"Guid:{this.DocumentGuid}");
            }

            return string.Join(";", keyParts.ToArray());
        }

        #region Implementation of IEquatable<DocumentReference>

        /// <summary>
        /// After the early == check, each field is compared in turn and the first difference
        /// returns false. Strings compare ordinally, so null and "" count as different.
        /// ReferenceType and the return reason fields take no part in the comparison.
        /// </summary>
        public bool Equals(DocumentReference other)
        {
            if (other is null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            if (this.StoreNumber != other.StoreNumber)
            {
                return false;
            }

            if (this.TerminalNumber != other.TerminalNumber)
            {
                return false;
            }

            if (this.DocumentId != other.DocumentId)
            {
                return false;
            }

            if (this.DocumentNumber != other.DocumentNumber)
            {
                return false;
            }

            if (this.DocumentBookDate != other.DocumentBookDate)
            {
                return false;
            }

            if (this.DocumentNumberSeries != other.DocumentNumberSeries)
            {
                return false;
            }

            if (this.DocumentType != other.DocumentType)
            {
                return false;
            }

            if (this.DocumentGuid != other.DocumentGuid)
            {
                return false;
            }

            if (this.FiscalDocumentNumber != other.FiscalDocumentNumber)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Overrides of ValidationBase<DocumentValidationError>

        protected override DocumentLevel DocumentLevel => DocumentLevel.Header;

        /// <summary>
        /// A non-empty DocumentGuid alone makes the reference valid. Otherwise both helpers run
        /// with the full key text in the message, so up to four errors can be returned at once.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();
            
            if (this.DocumentGuid == Guid.Empty)
            {
                var template = string.Format(this.validationErrorTemplate, "StoreNumber, TerminalNumber, DocumentType, DocumentNumber/FiscalDocumentNumber");
                result.AddRange(this.ValidateFirstPartOfDocumentKey(template));
                result.AddRange(this.ValidateDocumentNumberAndFiscalDocumentNumber(template));
            }
            
            return result;
        }

        #endregion

        #region SimpleValidation

        /// <summary>
        /// The {0} placeholder receives the list of key fields that the caller requires, for
        /// example "StoreNumber, TerminalNumber, DocumentType".
        /// </summary>
        protected string validationErrorTemplate = "Either document guid or the complete document key ({0}) must be set.";

        /// <summary>
        /// Repeats the Guid check itself, so subclasses can call it directly. With an empty Guid it
        /// adds one error each for a missing StoreNumber, TerminalNumber or DocumentType, each
        /// prefixed to errorText.
        /// </summary>
        protected List<DocumentValidationError> ValidateFirstPartOfDocumentKey(string errorText)
        {
            var result = new List<DocumentValidationError>();
            
            if (this.DocumentGuid == Guid.Empty)
            {
                if (string.IsNullOrEmpty(this.StoreNumber))
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "StoreNumber not set. " + errorText));
                }

                if (string.IsNullOrEmpty(this.TerminalNumber))
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "TerminalNumber not set. " + errorText));
                }

                if (!this.DocumentType.HasValue)
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "DocumentType not set. " + errorText));
                }
            }

            return result;
        }

        protected List<DocumentValidationError> ValidateDocumentNumberAndFiscalDocumentNumber(string errorText)
        {
            var result = new List<DocumentValidationError>();

            // The FiscalDocumentNumber default of -1 means it is unset, and 0 already counts as
            // set. The error appears only when the Guid is empty, DocumentNumber is empty and the
            // fiscal number is negative.
            if (this.DocumentGuid == Guid.Empty && string.IsNullOrEmpty(this.DocumentNumber) && this.FiscalDocumentNumber < 0)
            {
                result.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "DocumentNumber/FiscalDocumentNumber not set. " + errorText));
            }

            return result;
        }

        #endregion
    }
}
