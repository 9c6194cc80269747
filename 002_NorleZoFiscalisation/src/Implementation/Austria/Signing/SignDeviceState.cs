/*
 * Signing device connection states. With StringEnumConverter, JSON carries the EnumMember text, so
 * Critical serializes as "[2] = Critical"; Connected has value 0 and is the default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum SignDeviceState
    {
        [EnumMember(Value = "[0] = Connected")]
        Connected = 0,

        [EnumMember(Value = "[1] = Disconnected")]
        Disconnected = 1,

        [EnumMember(Value = "[2] = Critical")]
        Critical = 2,
    }
}
