/*
 * A property-only RequiredAttribute subtype; ItalianFiscalProperties passes it as the type
 * argument of its base class.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class ItalianFiscalisationRequiredAttribute : RequiredAttribute
    {

    }
}
