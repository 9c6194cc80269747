/*
 * Adds a step to the shared property validation that walks nested configuration objects and
 * collects their errors. As a result, validating a client also reports problems in properties such
 * as its CashRegister.
 */
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace NorleZo.Fiscalisation.Configuration
{
    public abstract class ConfigurationValidationBase : ValidationPropertyBase<ValidationError>
    {
        /// <summary>
        /// Validation only given attribute regarding to the current fiscal country.
        /// </summary>
        public List<ValidationError> ValidateCountrySpecificProperty<CountryRequiredAttributeType>() where CountryRequiredAttributeType : RequiredAttribute
        {
            return ValidatePropertiesAbstract<CountryRequiredAttributeType>(true);
        }

        protected override string VALIDATION_ERROR_SOURCE => "ConfigurationValidation";

        protected override ValidationError AddPropertyError(ErrorLevel level, string declaringTypeName, string propertyName, string errorString)
        {
            // Only the level and text go into the error; the type and property names are dropped.
            return new ValidationError(level, errorString, VALIDATION_ERROR_SOURCE);
        }

        protected override List<ValidationError> ValidateElement()
        {
            List<ValidationError> errors = new List<ValidationError>();

            Type type = this.GetType();
            foreach (PropertyInfo pInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Validate sub-validatable types.
                if (pInfo.PropertyType.IsSubclassOf(typeof(ConfigurationValidationBase)))
                {
                    object value = pInfo.GetValue(this, null);
                    if (value != null)
                        errors.AddRange((value as ConfigurationValidationBase).Validate(false));
                }
            }

            return errors;
        }
    }
}
