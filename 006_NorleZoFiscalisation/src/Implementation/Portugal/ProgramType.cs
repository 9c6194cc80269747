/*
 * Portugal program types; StringEnumConverter writes each to JSON as its EnumMember text, for
 * example "[2] = Receipts" for Receipts.
 */
namespace NorleZo.Fiscalisation.Implementation.Portugal
{    
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NorleZo.Fiscalisation.Entities;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Values start at 1, so a default of 0 matches no member.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum ProgramType
    {
        /// <summary>
        /// Invoicing And Receipts
        /// </summary>
        [EnumMember(Value = "[1] = Invoicing and Receipts")]
        InvoicingAndReceipts = 1,

        /// <summary>
        /// Receipts
        /// </summary>
        [EnumMember(Value = "[2] = Receipts")]
        Receipts = 2
    }
}
