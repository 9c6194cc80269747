/*
 * Collects Error-level ValidationError entries in a list the caller owns. Each check passes its
 * condition and a message built from the field name to ValidateIsTrue, which appends one entry
 * only when the condition is false.
 */
using System.Collections.Generic;

namespace NorleZo.Common.Validation
{
    public static class ValidationErrorListExtensions
    {
        // each adds an Error (text names the checked field) and returns false when the check fails.
        public static bool ValidateIsNotNull(this List<ValidationError> errors, object value, string name, string source)
            => errors.ValidateIsTrue(value != null, name + " must be set.", source);

        public static bool ValidateStringIsNotNullOrEmpty(this List<ValidationError> errors, string value, string name, string source)
            => errors.ValidateIsTrue(!string.IsNullOrEmpty(value), name + " must not be empty.", source);

        /// <summary>
        /// Null passes this check. With maxLength 5, "abcde" passes and "abcdef" adds an error.
        /// </summary>
        public static bool ValidateStringMaxLength(this List<ValidationError> errors, string value, int maxLength, string name, string source)
            => errors.ValidateIsTrue(value == null || value.Length <= maxLength, $"{name} must not be longer than {maxLength} characters.", source);

        /// <summary>
        /// Null always fails here, even with minLength 0, unlike the max-length check.
        /// </summary>
        public static bool ValidateStringMinLength(this List<ValidationError> errors, string value, int minLength, string name, string source)
            => errors.ValidateIsTrue(value != null && value.Length >= minLength, $"{name} must be at least {minLength} characters long.", source);

        // message: the check's text, used as the error text when the condition is false
        public static bool ValidateIsTrue(this List<ValidationError> errors, bool condition, string message, string source = "")
        {
            if (!condition)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, message, source));
            }
            // The condition is returned unchanged, so callers can use it to skip later checks on a
            // field that already failed.
            return condition;
        }
    }
}
