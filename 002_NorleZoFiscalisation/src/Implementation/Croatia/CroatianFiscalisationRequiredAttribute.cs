/*
 * Marks properties the Croatian module requires, as a plain RequiredAttribute subtype.
 */
namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    using System;
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Property)]
    public class CroatianFiscalisationRequiredAttribute: RequiredAttribute
    {
        
    }
}
