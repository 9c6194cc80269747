using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    /// <summary>
    /// Used to determine that field is required by serbian implementation.
    /// Attribute do not have any direct functionality. Used by configure proccess.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SerbiaFiscalisationRequiredAttribute : RequiredAttribute
    {

    }
}
