using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Values 4 to 8 are unused. The summary types SubTotal and Total sit above the line kinds.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum DocumentPositionType
{
    [EnumMember(Value = "[0] = Item")]
    Item = 0,
    [EnumMember(Value = "[1] = SubItem")]
    SubItem = 1,
    [EnumMember(Value = "[2] = Text")]
    Text = 2,
    [EnumMember(Value = "[3] = Booking")]
    Booking = 3,
    [EnumMember(Value = "[9] = SubTotal")]
    SubTotal = 9,
    [EnumMember(Value = "[10] = Total")]
    Total = 10
}
