using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Values 4 to 8 are unused. The summary types SubTotal and Total sit above the line kinds.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum DocumentPositionType
{
    [EnumMember(Value = "[0] = Item")]
    Item = 0,
    [EnumMember(Value = "[1] = SubItem")]
    SubItem = 1,
    [EnumMember(Value = "[2] = Text")]
    Text = 2,
    [EnumMember(Value = "[3] = Booking")]
    Booking = 3,
    [EnumMember(Value = "[9] = SubTotal")]
    SubTotal = 9,
    [EnumMember(Value = "[10] = Total")]
    Total = 10,
    [EnumMember(Value = "[11] = DiscountOrSurcharge")]
    DiscountOrSurcharge = 11, // used by Germany
    [EnumMember(Value = "[12] = BookingVat")]
    BookingVat = 12, // used by Germany
    [EnumMember(Value = "[13] = PayInPayOutInformationLine")]
    PayInPayOutInformationLine = 13, // used by Hungary
    [EnumMember(Value = "[14] = Rounding")]
    Rounding = 14, // used by Lithuania
    [EnumMember(Value = "[15] = TipsOtherPayments")]
    TipsOtherPayments = 15, // used by Slovakia
    [EnumMember(Value = "[16] = Undefined")]
    Undefined = 16, // used by Greece
    ReversedTotal = 17, // used by SAF-T (Saft)
    ItemCatalog = 18, // used by SAF-T (Saft)
    EndOfDay = 19, // used by SAF-T (Saft)
    CompensationItem = 20, // used by SAF-T (Saft)
    ItemByDateAndWeek = 21, // used by Denmark
    GenericAdditionalTax = 22, // used by Portugal
}
