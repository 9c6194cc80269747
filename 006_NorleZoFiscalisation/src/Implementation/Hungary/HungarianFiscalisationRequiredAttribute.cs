using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// required, if hungarian fiscalisation is enabled
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HungarianFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
