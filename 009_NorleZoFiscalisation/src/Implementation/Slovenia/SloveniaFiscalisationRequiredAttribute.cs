/*
 * A RequiredAttribute subclass for properties only that adds no members, so it validates exactly
 * like RequiredAttribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SloveniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
