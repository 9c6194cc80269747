/*
 * A property-only RequiredAttribute subtype with Hungary in its name; it adds no members of its
 * own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class HungarianFiscalisationRequiredAttribute : RequiredAttribute
    {

    }
}
