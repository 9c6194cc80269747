/*
 * Austrian signing device drivers. StringEnumConverter writes the EnumMember text, for example
 * "[1] = ATrustHsm", rather than the bare name, so changing a label changes the JSON.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using NorleZo.Fiscalisation.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum SignDeviceDriver
    {
        [EnumMember(Value = "[0] = ATrustHsmLocal")]
        ATrustHsmLocal,

        [EnumMember(Value = "[1] = ATrustHsm")]
        ATrustHsm,

        [EnumMember(Value = "[2] = PrimeSignHsm")]
        PrimeSignHsm
    }
}
