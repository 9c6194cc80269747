/*
 * Partner roles, written to JSON by StringEnumConverter as their EnumMember text, e.g. "[1] =
 * Supplier".
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model;

[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum PartnerType
{
    /// <summary>
    /// Customer is 0, so an unset partner type reads as Customer.
    /// </summary>
    [EnumMember(Value = "[0] = Customer")]
    Customer = 0,
    [EnumMember(Value = "[1] = Supplier")]
    Supplier = 1,
    [EnumMember(Value = "[2] = Private")]
    Private = 2, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[3] = Regular")]
    Regular = 3, // used by Germany
    [EnumMember(Value = "[4] = BusinessPartner")]
    BusinessPartner = 4, // used by Greece
}
