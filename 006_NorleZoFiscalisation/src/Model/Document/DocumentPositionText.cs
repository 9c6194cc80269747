/*
 * A receipt position that carries free text, an optional barcode or a graphic and no amounts. That
 * is why Revert and ValidateScale have nothing to do.
 */
using System;
using System.Collections.Generic;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Model.Document
{
    using Newtonsoft.Json;

    public class DocumentPositionText : DocumentPositionBase, ITextPosition
    {
        public override DocumentPositionType Type => DocumentPositionType.Text;

        /// <summary>
        /// Gets/Sets text
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        /// <summary>
        /// Gets/Sets barcode type
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BarcodeType? BarcodeType { get; set; }

        /// <summary>
        /// Gets/Sets barcode text
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Barcode { get; set; } = null;

        /// <summary>
        /// Gets/Sets graphic
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Graphic { get; set; } = null;

        public override string ToString()
        {
            string barcode = string.Empty;
            // The barcode part is shown only when both the type and the barcode text are present.
            // Text "Hello" then gives base text plus " Hello {type}:{barcode}".
            if (this.BarcodeType.HasValue && !string.IsNullOrEmpty(this.Barcode))
            {
                barcode = $" {this.BarcodeType.Value}" + $":{this.Barcode}";
            }

            return base.ToString() + " " + this.Text + barcode;
        }

        /// <summary>
        /// Left empty because a text position holds no amounts to negate.
        /// </summary>
        public override void Revert()
        {
        }

        public override bool ValidateScale(uint scale)
        {
            // NA: nothing to do here
            return true;
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            // Warns only when Text, BarcodeType and Barcode are all missing. A barcode type
            // without barcode text is enough to avoid the warning, and Graphic is not considered.
            if (string.IsNullOrEmpty(Text))
            {
                if (!BarcodeType.HasValue && string.IsNullOrEmpty(Barcode))
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Position, "Text of text position empty.", this.VALIDATION_ERROR_SOURCE));
                }
            }

            return result;
        }
    }
}
