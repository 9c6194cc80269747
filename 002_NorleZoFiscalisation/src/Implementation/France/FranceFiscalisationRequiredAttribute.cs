/*
 * Marks a property as required for French fiscalisation, reusing the standard required-value
 * validation unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.France
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FranceFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
