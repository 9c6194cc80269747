/*
 * Gives validators a template: a subclass supplies its own checks through ValidateElement, and
 * Validate copies what they return into a new list.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation
{
    [Serializable]
    public abstract class ValidationBase<ValidationErrorType> where ValidationErrorType : ValidationError
    {
        protected abstract string VALIDATION_ERROR_SOURCE { get; }

        protected abstract List<ValidationErrorType> ValidateElement();

        public virtual List<ValidationErrorType> Validate()
        {
            var ret = new List<ValidationErrorType>();
            var el = ValidateElement();
            // A null result from ValidateElement counts as no errors, so Validate returns an empty
            // list.
            if (el != null) ret.AddRange(el);

            return ret;
        }
    }
}
