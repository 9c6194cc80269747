/*
 * Marks a property as required for Slovak fiscalisation, with validation inherited unchanged from
 * RequiredAttribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SlovakiaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
