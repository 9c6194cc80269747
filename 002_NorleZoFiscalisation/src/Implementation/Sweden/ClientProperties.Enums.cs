/*
 * Swedish control unit drivers with a single member; StringEnumConverter writes its EnumMember
 * text, not the bare member name, to JSON.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum ControlUnitDriver
    {
        [EnumMember(Value = "[0] = AxenaCentralControlUnit")]
        AxenaCentralControlUnit
    }
}
