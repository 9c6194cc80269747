/*
 * Marks properties the Bulgarian module requires, as a RequiredAttribute subtype without extra
 * logic.
 */
namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    using System;
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Property)]
    public class BulgarianFiscalisationRequiredAttribute: RequiredAttribute
    {
        
    }
}
