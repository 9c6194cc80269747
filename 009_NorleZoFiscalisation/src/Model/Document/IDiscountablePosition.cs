/*
 * A position with a settable discount list plus read-only base value and value.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    public interface IDiscountablePosition
    {
        List<Discount> Discounts { get; set; }
        decimal BaseValue { get; }
        decimal Value { get; }
    }
}
