namespace NorleZo.Fiscalisation.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using System.ComponentModel;
using System.Runtime.Serialization;

/// <summary>
/// tells you in which business sector the legal entity operates. The business sector has a direct impact on the Fiscal country module.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum BusinessSector
{
    /// <summary>
    /// An entity that buys and sells goods
    /// </summary>
    [EnumMember(Value = "Retail")]
    Retail = 0,

    /// <summary>
    /// An entity that provides food and drink for consumption on the premises
    /// </summary>
    [EnumMember(Value = "Hospitality")]
    Hospitality,

    /// <summary>
    /// An entity that provides transportation services
    /// </summary>
    [EnumMember(Value = "PersonTransport")]
    PersonTransport,

    /// <summary>
    /// An entity that provides charging station services for electric vehicles (=e-charging)
    /// </summary>
    [EnumMember(Value = "ECharging")]
    ECharging,

    /// <summary>
    /// An entity that provides parking services
    /// </summary>
    [EnumMember(Value = "Parking")]
    Parking,

    /// <summary>
    /// An entity that provides VendingMachines
    /// </summary>
    [EnumMember(Value = "VendingMachines")]
    VendingMachines,

    /// <summary>
    /// An entity that provides GasStation services
    /// </summary>
    [EnumMember(Value = "GasStation")]
    GasStation,

    [EnumMember(Value = "Dining")]
    Dining, // used by Portugal
}
