/*
 * Holds one validation finding: a severity, a required message and a source label, formatted as a
 * single line of text.
 */
using System;

namespace NorleZo.Fiscalisation
{
    [Serializable]
    public class ValidationError
    {
        public ValidationError(ErrorLevel errorLevel, string errorText, string errorSource = "")
        {
            if (string.IsNullOrEmpty(errorText)) throw new ArgumentNullException(nameof(errorText));

            ErrorLevel = errorLevel;
            ErrorText = errorText;
            // A null or empty source falls back to "Document".
            ErrorSource = string.IsNullOrEmpty(errorSource) ? "Document" : errorSource;
        }

        public ErrorLevel ErrorLevel { get; protected set; }
        public string ErrorText { get; protected set; }
        public string ErrorSource { get; protected set; }

        public override string ToString()
        {
            // For example, a Warning whose source was left empty prints "Warning - text, Source:
            // Document".
            return $"{ErrorLevel} - {ErrorText}, Source: {ErrorSource}";
        }
    }

    public enum ErrorLevel
    {
        Error,
        Warning,
        Information
    }
}
