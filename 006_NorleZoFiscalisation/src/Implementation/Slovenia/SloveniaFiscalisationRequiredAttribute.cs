/*
 * A property attribute that adds nothing to RequiredAttribute except its own distinct type.
 */
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Slovenia;

[AttributeUsage(AttributeTargets.Property)]
public class SloveniaFiscalisationRequiredAttribute : RequiredAttribute
{
    public SloveniaFiscalisationRequiredAttribute()
    {
    }
}
