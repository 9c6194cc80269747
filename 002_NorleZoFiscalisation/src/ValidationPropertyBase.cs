using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common.Validation;


namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The base class for validation which validate properties using Property attributes
    /// </summary>
    /// <typeparam name="ValidationErrorType">The detected validation error type.</typeparam>
    [Serializable]
    public abstract class ValidationPropertyBase<ValidationErrorType> : ValidationBase<ValidationErrorType> where ValidationErrorType : ValidationError
    {
        /// <summary>
        /// Builds the error object for one property; the caller adds it to the result list.
        /// </summary>
        protected abstract ValidationErrorType AddPropertyError(ErrorLevel level, string declaringTypeName, string propertyName, string errorString);

        /// <summary>
        /// Element-level errors come first, then property errors from a non-recursive walk.
        /// </summary>
        public override List<ValidationErrorType> Validate()
        {
            var validations = base.Validate();
            validations.AddRange(this.ValidateProperties());
            return validations;
        }

        /// <summary>
        /// Validates the specified document.
        /// </summary>
        /// <returns>Returns the validation result containing a collection of validation messages.
        /// If there are missing properties its added an Error to the validation result.
        /// </returns>
        public List<ValidationErrorType> Validate(bool recursive = false)
        {
            // Same as the parameterless overload, but lets the caller choose to descend into
            // nested objects and collections.
            var validations = base.Validate();
            validations.AddRange(this.ValidateProperties(recursive));
            return validations;

        }

        protected List<ValidationErrorType> ValidateProperties(bool recursive = false)
        {
            return this.ValidatePropertiesAbstract<RequiredAttribute>(recursive);
        }

        /// <summary>
        /// Validates the specified document.
        /// </summary>
        /// <returns>Returns the validation result containing a collection of validation messages.
        /// If there are missing properties its added an Error to the validation result.
        /// </returns>
        public List<ValidationErrorType> ValidatePropertiesAbstract<RequiredAttributeType>(bool recursive = false) where RequiredAttributeType : RequiredAttribute
        {
            var errors = new List<ValidationErrorType>();
            var t = this.GetType();

            // The walk starts at the runtime type of this, so properties declared on subclasses
            // are checked too.
            PropertyValidation.ProcessRequiredAttributes<RequiredAttributeType>(this, t, (propertyInfo, objectToCheck) =>
            {
                // When recursion reaches a null nested object, its required properties reach here
                // with a null owner and produce no error.
                if (propertyInfo != null && objectToCheck != null)
                {
                    var value = propertyInfo.GetValue(objectToCheck);
                    // A null value is always an error, whatever the property type.
                    if (value == null)
                    {
                        errors.Add(
                            this.AddPropertyError(
                                ErrorLevel.Error,
                                propertyInfo.DeclaringType.Name,
                                propertyInfo.Name,
                                $"Property '{propertyInfo.DeclaringType}.{propertyInfo.Name}' is required and its value is null."));
                    }
                    else
                    {
                        //validation for Guid and string values
                        if (propertyInfo.PropertyType == typeof(Guid))
                        {
                            // A Guid property is never null, so Guid.Empty is the only missing
                            // value that can be detected for it.
                            var guid = (Guid) value;
                            if (guid == Guid.Empty)
                            {
                                errors.Add(
                                    this.AddPropertyError(
                                        ErrorLevel.Error,
                                        propertyInfo.DeclaringType.Name,
                                        propertyInfo.Name,
                                        $"Property '{propertyInfo.DeclaringType}.{propertyInfo.Name}' is required and its value is Guid.Empty."));
                            }
                        }
                        else if (propertyInfo.PropertyType == typeof(string))
                        {
                            var str = (string)value;
                            // Only empty text counts as missing here; whitespace passes.
                            if (string.IsNullOrEmpty(str))
                            {
                                errors.Add(
                                    this.AddPropertyError(
                                        ErrorLevel.Error,
                                        propertyInfo.DeclaringType.Name,
                                        propertyInfo.Name,
                                        $"Property '{propertyInfo.DeclaringType}.{propertyInfo.Name}' is required and its value is String.Empty."));
                            }
                        }

                    }
                }

            }, recursive);

            return errors;
        }
    }
}
