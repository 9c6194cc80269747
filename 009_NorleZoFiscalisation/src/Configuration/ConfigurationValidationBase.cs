/*
 * Base for configuration objects that builds on ValidationPropertyBase and extends validation into
 * nested configuration objects. ValidateElement walks the public instance properties whose
 * declared type derives from this class and adds the Validate results of each non-null value.
 * ValidateCountrySpecificProperty runs the base attribute check for one country's
 * required-attribute type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Configuration
{
    public abstract class ConfigurationValidationBase : ValidationPropertyBase<ValidationError>
    {
        public List<ValidationError> ValidateCountrySpecificProperty<CountryRequiredAttributeType>()
            where CountryRequiredAttributeType : RequiredAttribute
        {
            return ValidatePropertiesAbstract<CountryRequiredAttributeType>(true);
        }

        protected override string VALIDATION_ERROR_SOURCE => "ConfigurationValidation";

        /// <summary>
        /// The declaring type and property names are dropped; the error carries only its level, its
        /// text and the source "ConfigurationValidation".
        /// </summary>
        protected override ValidationError AddPropertyError(ErrorLevel level, string declaringTypeName, string propertyName, string errorString)
        {
            return new ValidationError(level, errorString, VALIDATION_ERROR_SOURCE);
        }

        protected override List<ValidationError> ValidateElement()
        {
            List<ValidationError> result = new List<ValidationError>();

            var type = this.GetType();
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var p in properties)
            {
                // IsSubclassOf compares the declared property type, so a property declared as this
                // abstract class itself, or as an interface, is not visited even if its value
                // derives from it.
                if (p.PropertyType.IsSubclassOf(typeof(ConfigurationValidationBase)))
                {
                    // Null nested sections are skipped, so an absent optional section adds no
                    // errors at this level.
                    var propertyValue = p.GetValue(this, null);
                    if (propertyValue != null)
                        result.AddRange(((ConfigurationValidationBase)propertyValue).Validate());
                }
            }

            return result;
        }
    }
}
