using System;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Base of the document parts that validate themselves: element checks from ValidateElement,
    /// then the [Required] properties, each error tagged with the part's document level.
    /// </summary>
    [Serializable]
    public abstract partial class DocumentValidationBase : ValidationPropertyBase<DocumentValidationError>
    {
        /// <summary>
        /// The level (header, position, payment) the errors of this part are reported at.
        /// </summary>
        protected abstract DocumentLevel DocumentLevel { get; }

        protected override string VALIDATION_ERROR_SOURCE => "DocumentValidation";

        protected override DocumentValidationError AddPropertyError(ErrorLevel level, string declaringTypeName, string propertyName, string errorString)
        {
            return new DocumentValidationError(level, DocumentLevel, errorString, VALIDATION_ERROR_SOURCE);
        }
    }
}
