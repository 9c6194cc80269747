using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// Indicates if a specific attribute / property is required for Austria fields.
    /// The Attribute is applicable on properties.
    /// </summary>
    /// <remarks>
    /// This attribute is intent to designate the fields used on the Austria source.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class AustrianFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredAttribute"/> attribute that validates that
        /// the value of the component is not null.
        /// </summary>
        public AustrianFiscalisationRequiredAttribute() : base()
        {
        }
    }
}
