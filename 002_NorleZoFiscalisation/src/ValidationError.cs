using System;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// Represents a single validation error.
    /// </summary>
    [Serializable]
    public class ValidationError
    {
        /// <summary>
        /// errorText must be non-empty; an empty or omitted errorSource is recorded as "Document".
        /// </summary>
        public ValidationError(ErrorLevel errorLevel, string errorText, string errorSource = "")
        {
            if (String.IsNullOrEmpty(errorText))
            {
                throw new ArgumentNullException(nameof(errorText));
            }

            ErrorLevel = errorLevel;
            ErrorText = errorText;
            if (String.IsNullOrEmpty(errorSource))
            {
               ErrorSource = "Document";
            }
            else
            {
                ErrorSource = errorSource;
            }
        }

        /// <summary>
        /// The level of the error.
        /// </summary>
        public ErrorLevel ErrorLevel { get; protected set; }

        /// <summary>
        /// The validation description. 
        /// </summary>
        public string ErrorText { get; protected set; }

        /// <summary>
        /// Source of validation error
        /// </summary>
        public string ErrorSource { get; protected set; }

        /// <summary>
        /// Setting up the string for message.
        /// </summary>
        /// <returns>Returns the error message.</returns>
        public override string ToString()
        {
            // Example: "Error - Name missing, Source: Document".
            return $"{ErrorLevel} - {ErrorText}, Source: {ErrorSource}";
        }
    }
}
