/*
 * A RequiredAttribute subclass for properties only that adds no members and validates like
 * RequiredAttribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RomaniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
