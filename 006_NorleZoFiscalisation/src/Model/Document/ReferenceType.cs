using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Serialized by name. Cancellation is value 0, so an unset reference type reads as a cancellation.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum ReferenceType
{
    /// <summary>
    /// Reference to the document which was cancelled
    /// </summary>
    [EnumMember(Value = "[0] = Cancellation")]
    Cancellation = 0,

    /// <summary>
    /// Reference to the preceding document
    /// </summary>
    [EnumMember(Value = "[1] = Predecessor")]
    Predecessor = 1,

    [EnumMember(Value = "[2] = Reprint")]
    Reprint = 2,

    /// <summary>
    /// Reference whose kind is not given (a position reference then needs no document number)
    /// </summary>
    [EnumMember(Value = "[3] = Undefined")]
    Undefined = 3,
    [EnumMember(Value = "[4] = Document")]
    Document = 4, // used by Germany
    [EnumMember(Value = "[5] = Delayed")]
    Delayed = 5, // used by Germany
    [EnumMember(Value = "[6] = Mark")]
    Mark = 6, // used by Greece
    [EnumMember(Value = "[7] = Fiscalisation")]
    Fiscalisation = 7, // used by Greece
}
