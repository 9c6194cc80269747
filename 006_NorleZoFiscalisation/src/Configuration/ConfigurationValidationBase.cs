/*
 * Base for configuration objects checked against data-annotation attributes through
 * ValidationPropertyBase. It adds a check for one country-specific required attribute and walks
 * into nested configuration objects. Every error it builds carries the fixed source
 * "ConfigurationValidation".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Configuration
{
    public abstract class ConfigurationValidationBase : ValidationPropertyBase<ValidationError>
    {
        /// <summary>
        /// Disable trigger for log examination date checks.
        /// </summary>
        /// <remarks>
        /// Logging configurations are seemingly supplied after initially loading the fiscal-client via BatchRegisterClient().
        /// </remarks>
        public bool DisableAuditLogDateCheck { get; set; }
        
        /// <summary>
        /// The type argument picks which required attribute to check, for example the
        /// GermanFiscalisationRequired marker seen on CashRegister and Address.
        /// </summary>
        public List<ValidationError> ValidateCountrySpecificProperty<CountryRequiredAttributeType>()
            where CountryRequiredAttributeType : RequiredAttribute
        {
            return ValidatePropertiesAbstract<CountryRequiredAttributeType>(true);
        }

        protected override string VALIDATION_ERROR_SOURCE => "ConfigurationValidation";

        protected override ValidationError AddPropertyError(ErrorLevel level, string declaringTypeName, string propertyName, string errorString)
        {
            // The declaring type and property name are not kept, so only the error text can name
            // the property at fault.
            return new ValidationError(level, errorString, VALIDATION_ERROR_SOURCE);
        }

        /// <summary>
        /// Uses reflection over public instance properties; each one whose declared type derives
        /// from this class, such as CashRegister, is validated in turn with Validate(false) when
        /// its value is not null. Properties declared as an interface or as a list are not walked.
        /// </summary>
        protected override List<ValidationError> ValidateElement()
        {
            var result = new List<ValidationError>();

            Type type = GetType();
            foreach (var propertyInfo in type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationValidationBase)))
                {
                    object currentObject = propertyInfo.GetValue(this, null);
                    if (currentObject != null)
                    {
                        result.AddRange(((ConfigurationValidationBase)currentObject).Validate(false));
                    }
                }
            }

            return result;
        }
    }
}
