using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Italy;

/// <summary>
/// Custom required attribute for fiscalisation formats
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ItalianFiscalisationRequiredAttribute : RequiredAttribute
{
}
