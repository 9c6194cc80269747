using Newtonsoft.Json;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// References a predecessor document
    /// Document reference is required for: Cancellation, Refund, Training
    /// </summary>
    [Serializable]
    public class DocumentPositionReference : DocumentReference
    {
        /// <summary>
        /// Errors from this reference are reported at position level, not document level.
        /// </summary>
        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;
        /// <summary>
        /// Only be used/mandatory at a cancellation position, it indicates which document position has be cancelled
        /// </summary>
        public int PositionNumber { get; set; } = -1;
        /// <summary>
        /// Adds the position-number rule on top of the document reference checks. The default of -1
        /// fails, so PositionNumber must be set explicitly.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            List<DocumentValidationError> errors = new List<DocumentValidationError>();
            errors.AddRange(base.ValidateElement());

            // Zero is allowed, so position numbers referenced here may start at 0.
            if (this.PositionNumber < 0)
                errors.Add(new DocumentValidationError(ErrorLevel.Error, this.DocumentLevel, "Positionnumber of position reference must be greater or equal than 0.", ""));

            return errors;
        }
    }
}
