/*
 * A validation error that also records which level of the document it concerns, such as header,
 * position or payment. The level is set once through the constructor. ToString prints the error
 * level, the document level, the text and the source, and the source defaults to an empty string.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentValidationError : ValidationError
    {
        #region CONSTRUCTOR
        public DocumentValidationError(ErrorLevel errorLevel, DocumentLevel level, string errorText, string errorSource = "")
            : base(errorLevel, errorText, errorSource)
        {
            Level = level;
        }
        #endregion
        #region PROPRTIES
        public DocumentLevel Level { get; private set; }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} - {1} - {2}, Source: {3}", ErrorLevel, Level, ErrorText, ErrorSource);
        }
    }
}
