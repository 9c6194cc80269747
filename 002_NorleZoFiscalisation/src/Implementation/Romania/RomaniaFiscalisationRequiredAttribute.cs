using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    /// <summary>
    /// Used to determine that field is required by romanian implementation.
    /// Attribute do not have any direct functionality. Used by configure proccess.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RomaniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
