/*
 * Property-only RequiredAttribute for Romania that keeps all of RequiredAttribute's validation
 * behaviour unchanged.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Property)]
    public class RomaniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
