/*
 * Marks properties required for Swedish fiscalisation, reusing RequiredAttribute's validation
 * unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SwedishFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
