/*
 * Enums for partner identification, partner type and security device state.
 * PartnerIdentificationType carries no converter attributes, so Json.NET writes it as a number by
 * default, while PartnerType and SecurityDeviceState use StringEnumConverter and write their
 * EnumMember texts.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model
{
    public enum PartnerIdentificationType
    {
        Passport,
        OfficialIdDocument,
        ResidenceCertificate,
        Other
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum PartnerType
    {
        [EnumMember(Value = "[0] = Customer")] 
        Customer
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum SecurityDeviceState
    {
        [EnumMember(Value = "[0] = Connected")]
        Connected,

        [EnumMember(Value = "[1] = NotConnected")]
        NotConnected,

        [EnumMember(Value = "[2] = Error")]
        Error,

        /// <summary>
        /// Values jump to 10 and 11, and the texts repeat those numbers, for example "[10] =
        /// NotInitialized".
        /// </summary>
        [EnumMember(Value = "[10] = NotInitialized")]
        NotInitialized = 10,

        [EnumMember(Value = "[11] = Decommissioned")]
        Decommissioned = 11
    }
}
