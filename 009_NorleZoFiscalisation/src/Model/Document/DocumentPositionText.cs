/*
 * A document line carrying free text and, optionally, a barcode with its type. It holds no
 * amounts, so Revert does nothing and ValidateScale always passes; validation only reports an
 * Information-level message when text, barcode type and barcode are all missing.
 */
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentPositionText : DocumentPositionBase, ITextPosition
    {
        public override DocumentPositionType Type { get { return DocumentPositionType.Text; } }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BarcodeType? BarcodeType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Barcode { get; set; }

        public override string ToString()
        {
            var barcode = string.Empty;
            // The barcode part is added only when both the type and the value are set, giving "
            // <type>:<barcode>" after the text; a null Text is joined in as empty.
            if (BarcodeType.HasValue && !String.IsNullOrEmpty(this.Barcode))
                barcode = String.Format(" {0}:{1}", this.BarcodeType.Value, this.Barcode);
            return base.ToString() + " " + this.Text + barcode;
        }



        public override void Revert()
        {
            // nothing to revert
        }

        public override bool ValidateScale(uint scale)
        {
            // There is no value to check here.
            return true;
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();
            // Only an Information-level entry, not an Error; filling any one of the three fields
            // suppresses it.
            if (string.IsNullOrEmpty(Text) && BarcodeType == null && string.IsNullOrEmpty(Barcode))
                result.Add(new DocumentValidationError(ErrorLevel.Information, DocumentLevel.Position, "Text of text position empty.", VALIDATION_ERROR_SOURCE));
            return result;
        }
    }
}
