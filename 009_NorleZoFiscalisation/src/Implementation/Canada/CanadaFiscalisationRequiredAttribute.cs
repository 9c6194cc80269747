using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Indicates if a specific attribute / property is required for Canada fields.
    /// The Attribute is applicable on properties.
    /// </summary>
    /// <remarks>
    /// This attribute is intent to designate the fields used on the Canada source.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class CanadaFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAttribute"/> attribute that validates that
        /// the value of the component is not null.
        /// </summary>
        public CanadaFiscalisationRequiredAttribute() : base()
        {
        }
    }
}
