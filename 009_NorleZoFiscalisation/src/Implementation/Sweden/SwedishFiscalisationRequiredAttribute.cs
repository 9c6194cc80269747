using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    /// <summary>
    /// Defines that a property is always required by Swedish Fiscalisation module
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SwedishFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Inherits RequiredAttribute unchanged, so validation works as for [Required]. The
        /// attribute applies only to properties.
        /// </summary>
        public SwedishFiscalisationRequiredAttribute() : base()
        {

        }
    }
}
