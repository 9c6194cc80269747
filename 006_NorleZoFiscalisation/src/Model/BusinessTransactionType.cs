using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model;

/// <summary>
/// Serialized as strings via StringEnumConverter, so renaming a member changes the stored and sent
/// text. Numeric gaps are part of the contract, so keep existing values fixed.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum BusinessTransactionType
{
    /// <summary>
    /// The EnumMember text embeds the numeric value; keep the bracketed number equal to the member
    /// value when adding entries.
    /// </summary>
    [EnumMember(Value = "[0] = Revenue")]
    Revenue = 0,
    /// <summary>
    /// Kept only so that older serialized data still parses; new code should record discounts on
    /// the position instead.
    /// </summary>
    [EnumMember(Value = "[1] = Discount")]
    [Obsolete("No longer used, used Discount on position instead. Only for backward compatibility.")]
    Discount = 1,
    [EnumMember(Value = "[2] = DepositOnEmpties")]
    DepositOnEmpties = 2,
    [EnumMember(Value = "[3] = SinglePurposeVoucher")]
    SinglePurposeVoucher = 3,
    [EnumMember(Value = "[4] = MultiPurposeVoucher")]
    MultiPurposeVoucher = 4,
    [EnumMember(Value = "[5] = Tip")]
    Tip = 5,
    [EnumMember(Value = "[6] = CompanyTip")]
    CompanyTip = 6,
    [EnumMember(Value = "[7] = Deposit")]
    Deposit = 7,
    [EnumMember(Value = "[10] = PayOut")]
    PayOut = 10,
    [EnumMember(Value = "[11] = PayIn")]
    PayIn = 11,
    [EnumMember(Value = "[90] = MoneyTransfer")]
    MoneyTransfer = 90,
    [EnumMember(Value = "[91] = CashDifference")]
    CashDifference = 91,
    [EnumMember(Value = "[92] = GrantGenuine")]
    GrantGenuine = 92,
    [EnumMember(Value = "[93] = GrantUnreal")]
    GrantUnreal = 93,

    // Named by the code but declared in no copy of this enum; numbered after the existing members.
    [EnumMember(Value = "[94] = CashDeposit")]
    CashDeposit = 94,
    [EnumMember(Value = "[95] = CashWithdrawal")]
    CashWithdrawal = 95,
    [EnumMember(Value = "[96] = CashboxBalance")]
    CashboxBalance = 96,
    [EnumMember(Value = "[97] = OpeningStock")]
    OpeningStock = 97,
    [EnumMember(Value = "[98] = Payment")]
    Payment = 98,
    [EnumMember(Value = "[99] = PositionBooking")]
    PositionBooking = 99,
    [EnumMember(Value = "[100] = StockDifference")]
    StockDifference = 100,
    [EnumMember(Value = "[101] = Undefined")]
    Undefined = 101,
}
