using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Greece
{
    /// <summary>
    ///     Attribute definition for required fields for fiscalisation purposes
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GreeceFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
