/*
 * A property-only RequiredAttribute subtype that tags properties as required for Lithuanian
 * fiscalisation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LithuaniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
