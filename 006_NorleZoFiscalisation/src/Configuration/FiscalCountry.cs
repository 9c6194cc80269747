namespace NorleZo.Fiscalisation.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using System.ComponentModel;
using System.Runtime.Serialization;

/// <summary>
/// Specifies the cash register country.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum FiscalCountry
{
    /// <summary>
    /// Germany
    /// </summary>
    [EnumMember(Value = "[0] = Germany")]
    Germany = 0,

    /// <summary>
    /// Austria
    /// </summary>
    [EnumMember(Value = "[1] = Austria")]
    Austria = 1,

    /// <summary>
    /// France
    /// </summary>
    [EnumMember(Value = "[2] = France")]
    France = 2,

    /// <summary>
    /// Bulgaria
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[3] = Bulgaria")]
    Bulgaria = 3,

    /// <summary>
    /// Denmark
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[4] = Denmark")]
    Denmark = 4,

    /// <summary>
    /// Sweden
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[5] = Sweden")]
    Sweden = 5,

    /// <summary>
    /// Slovenia
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[6] = Slovenia")]
    Slovenia = 6,

    /// <summary>
    /// Poland
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[7] = Poland")]
    Poland = 7,

    /// <summary>
    /// Serbia
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[8] = Serbia")]
    Serbia = 8,

    /// <summary>
    /// Italy
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[9] = Italy")]
    Italy = 9,

    /// <summary>
    /// Croatia
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[10] = Croatia")]
    Croatia = 10,

    /// <summary>
    /// Romania
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[12] = Romania")]
    Romania = 12,

    /// <summary>
    /// Slovakia
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/></para>
    /// </summary>
    [EnumMember(Value = "[13] = Slovakia")]
    Slovakia = 13,

    /// <summary>
    /// Lithuania
    /// </summary>
    [EnumMember(Value = "[15] = Lithuania")]
    Lithuania = 15,

    /// <summary>
    /// Hungary
    /// <para>Supported Excise Posting Types: <see cref="BusinessSector.Retail"/>, <see cref="BusinessSector.Hospitality"/>, <see cref="BusinessSector.PersonTransport"/>, <see cref="BusinessSector.ECharging"/>, <see cref="BusinessSector.Parking"/>, <see cref="BusinessSector.VendingMachines"/>, <see cref="BusinessSector.GasStation"/></para>
    /// </summary>
    [EnumMember(Value = "[16] = Hungary")]
    Hungary = 16,

    /// <summary>
    /// Portugal
    /// </summary>
    [EnumMember(Value = "[17] = Portugal")]
    Portugal = 17,

    /// <summary>
    /// Spain
    /// </summary>
    [EnumMember(Value = "[18] = Spain")]
    Spain = 18,

    /// <summary>
    /// Norway
    /// </summary>
    [EnumMember(Value = "[19] = Norway")]
    Norway = 19,

    /// <summary>
    /// Canada
    /// </summary>
    [EnumMember(Value = "[23] = Canada")]
    Canada = 23,

    /// <summary>
    /// Saudi Arabia
    /// </summary>
    [EnumMember(Value = "[28] = Saudi Arabia")]
    SaudiArabia = 28,

    /// <summary>
    /// Greece
    /// </summary>
    [EnumMember(Value = "[30] = Greece")]
    Greece = 30,

    [EnumMember(Value = "[31] = Latvia")]
    Latvia = 31, // used by Shared/Flink (HttpFlinkInterface)

    [EnumMember(Value = "[32] = Kazakhstan")]
    Kazakhstan = 32, // used by Shared/Flink (HttpFlinkInterface)

    [EnumMember(Value = "[33] = Russia")]
    Russia = 33, // used by Shared/Flink (FlinkPrinterAdapter)

    /// <summary>
    /// No fiscalisation (e.g. dummy only)
    /// </summary>
    [EnumMember(Value = "[99999] = NoFiscalisation")]
    NoFiscalisation = 99999,
}
