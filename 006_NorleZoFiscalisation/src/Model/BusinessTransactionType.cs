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
    [EnumMember(Value = "[102] = ChipPurchase")]
    ChipPurchase = 102, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[103] = ChipRefund")]
    ChipRefund = 103, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[104] = Item")]
    Item = 104, // used by Germany
    [EnumMember(Value = "[105] = RevenueOrExpense")]
    RevenueOrExpense = 105, // used by Germany
    [EnumMember(Value = "[106] = PaymentOnAccountSettingOff")]
    PaymentOnAccountSettingOff = 106, // used by Germany
    [EnumMember(Value = "[107] = AccomodationPayment")]
    AccomodationPayment = 107, // used by Hungary
    [EnumMember(Value = "[108] = AccountPayment")]
    AccountPayment = 108, // used by Hungary
    [EnumMember(Value = "[109] = Bo")]
    Bo = 109, // used by Lithuania
    [EnumMember(Value = "[110] = BookV1")]
    BookV1 = 110, // used by Lithuania
    [EnumMember(Value = "[111] = BookV2")]
    BookV2 = 111, // used by Lithuania
    [EnumMember(Value = "[112] = Booking")]
    Booking = 112, // used by Lithuania
    [EnumMember(Value = "[113] = CashInput")]
    CashInput = 113, // used by Lithuania
    [EnumMember(Value = "[114] = DiplomaticRule")]
    DiplomaticRule = 114, // used by Hungary
    [EnumMember(Value = "[115] = DownPayment")]
    DownPayment = 115, // used by Lithuania
    [EnumMember(Value = "[116] = Expenses")]
    Expenses = 116, // used by Hungary
    [EnumMember(Value = "[117] = Insert")]
    Insert = 117, // used by Lithuania
    [EnumMember(Value = "[118] = LoanRepayment")]
    LoanRepayment = 118, // used by Lithuania
    [EnumMember(Value = "[119] = Others")]
    Others = 119, // used by Lithuania
    [EnumMember(Value = "[120] = OthersInternBooking")]
    OthersInternBooking = 120, // used by Lithuania
    [EnumMember(Value = "[121] = Overpayment")]
    Overpayment = 121, // used by Lithuania
    [EnumMember(Value = "[122] = ReceiptGift")]
    ReceiptGift = 122, // used by Lithuania
    [EnumMember(Value = "[123] = Sales")]
    Sales = 123, // used by Lithuania
    [EnumMember(Value = "[124] = SalesPromoted")]
    SalesPromoted = 124, // used by Lithuania
    [EnumMember(Value = "[125] = Service")]
    Service = 125, // used by Lithuania
    [EnumMember(Value = "[126] = ServiceProvidedForClearing")]
    ServiceProvidedForClearing = 126, // used by Lithuania
    [EnumMember(Value = "[127] = TippingRefund")]
    TippingRefund = 127, // used by Lithuania
    [EnumMember(Value = "[128] = TippingSales")]
    TippingSales = 128, // used by Lithuania
    [EnumMember(Value = "[129] = VATRefund")]
    VATRefund = 129, // used by Hungary
    [EnumMember(Value = "[130] = Withdrawal")]
    Withdrawal = 130, // used by Lithuania
    [EnumMember(Value = "[131] = WithdrawalForDirectConsumption")]
    WithdrawalForDirectConsumption = 131, // used by Lithuania
    [EnumMember(Value = "[132] = GeneralExpense")]
    GeneralExpense = 132, // used by Greece
    [EnumMember(Value = "[133] = Start")]
    Start = 133, // used by Greece
    [EnumMember(Value = "[134] = PaymentOnAccount")]
    PaymentOnAccount = 134, // used by Greece
    [EnumMember(Value = "[135] = StornoPayment")]
    StornoPayment = 135, // used by Greece
    [EnumMember(Value = "[136] = Rounding")]
    Rounding = 136, // used by Greece, Portugal
    TipToWaiter = 137, // used by SAF-T (Saft)
    BookingWithBenefit = 138, // used by Portugal
    BookingWithPaidcard = 139, // used by Portugal
    BookingWithTicket = 140, // used by Portugal
    ProvisionsOfService = 141, // used by Portugal
    GenericAdditionalTax = 142, // used by Portugal
    [EnumMember(Value = "[143] = CashPayment")]
    CashPayment = 143, // used by Canada
}
