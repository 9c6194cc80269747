/*
 * Pay-out categories such as cleaning material, postage, salary, wages and goods purchases. Each
 * EnumMember text repeats the member's implicit index, 0 to 6, so StringEnumConverter writes, for
 * example, "[3] = Salary"; inserting a member mid-list shifts later indexes away from their
 * labels.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum PayOutType
    {
        [EnumMember(Value = "[0] = CleaningMaterial")]
        CleaningMaterial,

        [EnumMember(Value = "[1] = OfficeSupplies")]
        OfficeSupplies,

        [EnumMember(Value = "[2] = PostalFee")]
        PostalFee,

        [EnumMember(Value = "[3] = Salary")]
        Salary,
        
        [EnumMember(Value = "[4] = Wages")]
        Wages,

        [EnumMember(Value = "[5] = BuyGoods")]
        BuyGoods,

        [EnumMember(Value = "[6] = OtherCosts")]
        OtherCosts
    }
}
