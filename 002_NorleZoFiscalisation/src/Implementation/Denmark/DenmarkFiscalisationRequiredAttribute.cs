/*
 * A RequiredAttribute for properties, marking Denmark fiscalisation fields, that validates exactly
 * like its base.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DenmarkFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
