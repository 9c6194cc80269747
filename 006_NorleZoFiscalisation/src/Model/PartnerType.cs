using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// Serialized by name through StringEnumConverter; renaming a member breaks existing payloads.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum PartnerType
{
    [EnumMember(Value = "[0] = Customer")]
    Customer = 0,
    [EnumMember(Value = "[1] = Supplier")]
    Supplier = 1,
}
