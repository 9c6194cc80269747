/*
 * Marks a property as required, with the same validation as the standard RequiredAttribute.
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
