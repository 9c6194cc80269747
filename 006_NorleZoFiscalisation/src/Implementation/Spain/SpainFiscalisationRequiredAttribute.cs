/*
 * Marks properties required for Spanish fiscalisation, reusing RequiredAttribute's validation
 * unchanged.
 */
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class SpainFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
