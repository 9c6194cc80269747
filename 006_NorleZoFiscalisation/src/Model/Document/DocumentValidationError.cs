namespace NorleZo.Fiscalisation.Model.Document
{
    using NorleZo.Common.Validation;

    /// <summary>
    /// Class for document validation errors
    /// </summary>
    public class DocumentValidationError : ValidationError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentValidationError" /> class
        /// </summary>
        /// <param name="errorLevel">The error level.</param>
        /// <param name="level">The level.</param>
        /// <param name="errorText">The error text.</param>
        /// <param name="errorSource">The error source.</param>
        public DocumentValidationError(ErrorLevel errorLevel, DocumentLevel level, string errorText, string errorSource = "")
            : base(errorLevel, errorText, errorSource)
        {
            // Level records where the error arose, header or position, so errors from nested
            // elements can be told apart.
            this.Level = level;
        }

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public DocumentLevel Level { get; private set; }

        /// <summary>
        /// Gets user readable error string
        /// </summary>
        public override string ToString()
        {
            // Gives text such as "Error - Position - <text>, Source: <source>".
            return $"{base.ErrorLevel} - {this.Level} - {base.ErrorText}, Source: {base.ErrorSource}";
        }
    }
}
