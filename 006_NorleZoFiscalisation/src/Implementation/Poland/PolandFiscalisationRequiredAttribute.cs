using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    /// <summary>
    /// Attribute to flag properties that must have a value to be valid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PolandFiscalisationRequiredAttribute : RequiredAttribute
    { }
}
