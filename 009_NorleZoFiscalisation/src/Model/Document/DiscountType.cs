/*
 * Kinds of price reduction, numbered 0 to 2 and labeled "[n] = Name" for data contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum DiscountType
    {
        [EnumMember(Value = "[0] = " + nameof(Allowance))]
        Allowance = 0,
        [EnumMember(Value = "[1] = " + nameof(Discount))]
        Discount = 1,
        [EnumMember(Value = "[2] = " + nameof(BarAmount))]
        BarAmount = 2
    }

}
