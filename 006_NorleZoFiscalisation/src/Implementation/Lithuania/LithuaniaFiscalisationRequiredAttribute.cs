/*
 * Marks a property as required, exactly like RequiredAttribute, but under its own type; it may be
 * applied only to properties.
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
