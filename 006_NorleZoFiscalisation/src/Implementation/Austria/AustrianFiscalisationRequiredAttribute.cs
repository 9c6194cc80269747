/*
 * Property-only attribute that inherits RequiredAttribute's validation unchanged, adding no
 * behaviour of its own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Austria;

[AttributeUsage(AttributeTargets.Property)]
public class AustrianFiscalisationRequiredAttribute : RequiredAttribute
{
}
