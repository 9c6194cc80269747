/*
 * Provides the validation entry point that derived classes build on. Validate copies the errors
 * from the subclass's ValidateElement into a fresh list, so overrides can append their own errors
 * to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Abstract base class for Validation.
    /// </summary>
    /// <typeparam name="ValidationErrorType">The type of the validation error type.</typeparam>
    [Serializable]
    public abstract class ValidationBase<ValidationErrorType> where ValidationErrorType : ValidationError
    {
        protected abstract string VALIDATION_ERROR_SOURCE { get; }

        protected abstract List<ValidationErrorType> ValidateElement();

        public virtual List<ValidationErrorType> Validate()
        {
            var validations = new List<ValidationErrorType>();
            var elementValidations = ValidateElement();
            // A null result from ValidateElement counts as no errors.
            if (elementValidations != null)
            {
                validations.AddRange(elementValidations);
            }

            return validations;
        }
    }
}
