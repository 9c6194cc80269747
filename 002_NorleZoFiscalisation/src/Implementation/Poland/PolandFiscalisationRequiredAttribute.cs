/*
 * A property-only RequiredAttribute subtype marking properties required for Polish fiscalisation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PolandFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
