/*
 * Acts as RequiredAttribute on properties only and adds no extra rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace NorleZo.Fiscalisation.Implementation.Sweden;

[AttributeUsage(AttributeTargets.Property)]
public class SwedishFiscalisationRequiredAttribute : RequiredAttribute
{
}
