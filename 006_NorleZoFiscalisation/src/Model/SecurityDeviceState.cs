/*
 * Security device states, written to JSON as EnumMember text such as "[2] = Error". Numbers jump
 * from 2 to 10, leaving 3 to 9 unused, and Connected is 0, so an unset state reads as Connected.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model;

[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum SecurityDeviceState
{
    [EnumMember(Value = "[0] = Connected")]
    Connected = 0,
    [EnumMember(Value = "[1] = NotConnected")]
    NotConnected = 1,
    [EnumMember(Value = "[2] = Error")]
    Error = 2,
    /// <summary>
    /// NotInitialized and Decommissioned are 10 and 11 here but 0 and 2 in FiscalClientState, so a
    /// cast between the two enums by value changes meaning.
    /// </summary>
    [EnumMember(Value = "[10] = NotInitialized")]
    NotInitialized = 10,
    [EnumMember(Value = "[11] = Decommissioned")]
    Decommissioned = 11,
    [EnumMember(Value = "[12] = DocumentsProcessed")]
    DocumentsProcessed = 12, // used by Germany
    [EnumMember(Value = "[13] = Defective")]
    Defective = 13, // used by Germany
    [EnumMember(Value = "[14] = Online")]
    Online = 14, // used by Sweden
    [EnumMember(Value = "[15] = Offline")]
    Offline = 15, // used by Sweden
}
