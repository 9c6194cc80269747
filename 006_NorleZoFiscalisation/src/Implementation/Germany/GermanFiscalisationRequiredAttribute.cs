using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// This class is the 'Required' validation for Germany Fiscalisation.
    /// </summary>
    /// <seealso cref="RequiredAttribute" />
    [AttributeUsage(AttributeTargets.Property)]
    public class GermanFiscalisationRequiredAttribute  : RequiredAttribute
    {
    }
}
