/*
 * Defines a template for validators and the error record they produce. Validate calls the
 * subclass's ValidateElement and copies its result into a fresh list, so a null result becomes an
 * empty list. ValidationError requires non-empty text and fills an empty source with "Document".
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Common.Validation
{
    [Serializable]    
    public abstract class ValidationBase<ValidationErrorType> where ValidationErrorType : ValidationError
    {               
        protected abstract string VALIDATION_ERROR_SOURCE { get; }
        
        protected abstract List<ValidationErrorType> ValidateElement();
                
        /// <summary>
        /// Virtual so subclasses can add checks; each call returns a new list, never the one
        /// ValidateElement gave.
        /// </summary>
        public virtual List<ValidationErrorType> Validate()
        {
            List<ValidationErrorType> validationErrors = new List<ValidationErrorType>();

            List<ValidationErrorType> foundErrors = ValidateElement();
            if (foundErrors != null)
                validationErrors.AddRange(foundErrors);

            return validationErrors;
        }        
    }

    [Serializable]
    public class ValidationError
    {
        public ValidationError(ErrorLevel errorLevel, string errorText, string errorSource = "")
        {
            if (string.IsNullOrEmpty(errorText))
                throw new ArgumentNullException("errorLevel");

            this.ErrorLevel = errorLevel;
            this.ErrorText = errorText;

            if (string.IsNullOrEmpty(errorSource))
                this.ErrorSource = "Document";
            else
                this.ErrorSource = errorSource;
        }

        public ErrorLevel ErrorLevel { get; protected set; }
        public string ErrorText { get; protected set; }
        public string ErrorSource { get; set; }

        /// <summary>
        /// Formats as level, text and source, e.g. "{level} - Bad total, Source: Document".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}, Source: {2}", this.ErrorLevel, this.ErrorText, this.ErrorSource);
        }
    }
}
