using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    /// <summary>
    /// Defines that a property is always required by Spanish Fiscalisation module
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SpainFiscalisationRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Inherits RequiredAttribute unchanged, so validation works as for [Required]. The
        /// attribute applies only to properties.
        /// </summary>
        public SpainFiscalisationRequiredAttribute() : base()
        {

        }
    }
}
