using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    // allows retrieval of discount information
    public interface IDiscountablePosition
    {
        // discounting for this position
        List<Discount> Discounts { get; set; }

        // value of this position before discounting
        decimal BaseValue { get; }

        // value of this position taking the discounts into account
        decimal Value { get; }
    }
}
