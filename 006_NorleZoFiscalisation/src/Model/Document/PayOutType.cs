/*
 * Categories of money paid out. StringEnumConverter writes each member to JSON as its EnumMember
 * text rather than its name, so Salary appears as "[3] = Salary", and reads that text back.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum PayOutType
{
    /// <summary>
    /// Values run 0 to 13 with no gaps, and each EnumMember text embeds the number; renumbering a
    /// member without changing its text would make the JSON text and the numeric value disagree.
    /// </summary>
    [EnumMember(Value = "[0] = CleaningMaterial")]
    CleaningMaterial = 0,
    [EnumMember(Value = "[1] = OfficeSupplies")]
    OfficeSupplies = 1,
    [EnumMember(Value = "[2] = PostalFee")]
    PostalFee = 2,
    [EnumMember(Value = "[3] = Salary")]
    Salary = 3,
    [EnumMember(Value = "[4] = Wages")]
    Wages = 4,
    [EnumMember(Value = "[5] = BuyGoods")]
    BuyGoods = 5,
    [EnumMember(Value = "[6] = OtherCosts")]
    OtherCosts = 6,
    [EnumMember(Value = "[7] = AccomodationBilling")]
    AccomodationBilling = 7, // used by Hungary
    [EnumMember(Value = "[8] = AdvancePayment")]
    AdvancePayment = 8, // used by Hungary
    [EnumMember(Value = "[9] = EntertainmentAllowance")]
    EntertainmentAllowance = 9, // used by Hungary
    [EnumMember(Value = "[10] = InsertCashInTray")]
    InsertCashInTray = 10, // used by Hungary
    [EnumMember(Value = "[11] = OpenInvoiceCancellation")]
    OpenInvoiceCancellation = 11, // used by Hungary
    /// <summary>
    /// This PayOut is 12, while BusinessTransactionType.PayOut and DocumentType.PayOut are 10, so
    /// they can't be converted into one another by number.
    /// </summary>
    [EnumMember(Value = "[12] = PayOut")]
    PayOut = 12, // used by Hungary
    [EnumMember(Value = "[13] = VoidPayment")]
    VoidPayment = 13, // used by Hungary
}
