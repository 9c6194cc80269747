/*
 * Labels a discount as Allowance or Discount; StringEnumConverter writes the EnumMember texts,
 * such as "[1] = Discount", instead of the member names.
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
    public enum DiscountType
    {
        [EnumMember(Value = "[0] = Allowance")]
        Allowance,
        
        [EnumMember(Value = "[1] = Discount")]
        Discount
    }
}
