/*
 * Property-only RequiredAttribute that SerbiaFiscalProperties passes to its base class as its
 * marker type.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    using System.ComponentModel.DataAnnotations;

    [AttributeUsage(AttributeTargets.Property)]
    public class SerbiaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }
}
