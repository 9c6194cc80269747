/*
 * Property-only RequiredAttribute subtype with no added behavior, so validation treats it exactly
 * as Required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ItalianFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
