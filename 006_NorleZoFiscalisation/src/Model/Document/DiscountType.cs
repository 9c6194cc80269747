using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Serialized by name; Allowance is value 0 and is the default.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum DiscountType
{
    [EnumMember(Value = "[0] = Allowance")]
    Allowance = 0,
    [EnumMember(Value = "[1] = Discount")]
    Discount = 1,

    // Named by the code; numbered after the existing members, as in the client model's copy.
    [EnumMember(Value = "[2] = BarAmount")]
    BarAmount = 2,
}
