/*
 * Marks properties required for Croatian fiscalisation, adding nothing to RequiredAttribute's own
 * behaviour.
 */
using NorleZo.Fiscalisation.Model.Document;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Croatia;
[AttributeUsage(AttributeTargets.Property)]
public class CroatianFiscalisationRequiredAttribute() : RequiredAttribute
{
  
}
