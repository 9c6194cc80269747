/*
 * A property-only RequiredAttribute subtype, with no added behaviour, that GermanFiscalProperties
 * uses as its base's type argument.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	[AttributeUsage(AttributeTargets.Property)]
	public class GermanFiscalisationRequiredAttribute : RequiredAttribute
	{
	}
}
