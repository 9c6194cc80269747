namespace NorleZo.Fiscalisation.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using System.ComponentModel;
using System.Runtime.Serialization;

/// <summary>
/// Indicates the type of an address
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum AddressType
{
    /// <summary>
    /// The main location in which the legal entity operates.
    /// </summary>
    [EnumMember(Value = "BillingAddress")]
    BillingAddress = 1,

    /// <summary>
    /// The place where the goods ordered by the customer are to be delivered.
    /// </summary>
    [EnumMember(Value = "DeliveryAddress")]
    DeliveryAddress,

    /// <summary>
    /// The cache register is located in a place where the seller / service provider uses goods / services (primarily for the private sector business model)
    /// </summary>
    [EnumMember(Value = "ResidentialAddress")]
    ResidentialAddress,

    /// <summary>
    /// Place where the legal entity operates, primarily in the self-service business model
    /// </summary>
    [EnumMember(Value = "CompanyLocation")]
    CompanyLocation,

    /// <summary>
    /// The string in EnumMember is what StringEnumConverter reads and writes, so changing it breaks
    /// existing JSON.
    /// </summary>
    [EnumMember(Value = "ServiceRendered")]
    ServiceRendered
}
