/*
 * Validation error that also records the document level it belongs to, which is set once in the
 * constructor.
 */
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Definition of a document validation error
    /// </summary>
    public class DocumentValidationError : ValidationError
    {
        /// <summary>
        /// errorSource defaults to an empty string when the caller gives none.
        /// </summary>
        public DocumentValidationError(ErrorLevel errorLevel, DocumentLevel level, string errorText, string errorSource = "")
            : base(errorLevel, errorText, errorSource)
        {
            this.Level = level;
        }

        public DocumentLevel Level { get; private set; }

        public override string ToString()
        {
            // Example: "Error - Position - <text>, Source: <source>".
            return string.Format("{0} - {1} - {2}, Source: {3}", ErrorLevel, this.Level, ErrorText, ErrorSource);
        }
    }
}
