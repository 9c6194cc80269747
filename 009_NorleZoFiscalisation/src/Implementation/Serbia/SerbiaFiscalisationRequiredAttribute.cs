/*
 * A RequiredAttribute subclass for properties only that adds no members and validates like
 * RequiredAttribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SerbiaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
