using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Serialized by name. The numbers are grouped: sales documents below 10, cash movements from 10,
/// orders at 80, drawer operations 90 to 99, stock documents from 100, internal types from 1000.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
[TypeConverter(typeof(EnumMemberEnumConverter))]
public enum DocumentType
{
    [EnumMember(Value = "[0] = Receipt")]
    [HelpInformation("This type represents a receipt.", null)]
    Receipt = 0,
    [EnumMember(Value = "[1] = Invoice")]
    Invoice = 1,
    [EnumMember(Value = "[2] = DeliveryNote")]
    DeliveryNote = 2,
    /// <summary>
    /// A bill handed over before payment (e.g. at the table); the receipt follows.
    /// </summary>
    [EnumMember(Value = "[3] = Bill")]
    Bill = 3,
    [EnumMember(Value = "[4] = Refund")]
    Refund = 4,
    [EnumMember(Value = "[10] = PayOut")]
    PayOut = 10,
    [EnumMember(Value = "[11] = PayIn")]
    PayIn = 11,
    [EnumMember(Value = "[12] = ProformaInvoice")]
    ProformaInvoice = 12,
    [EnumMember(Value = "[13] = CustomerOrder")]
    CustomerOrder = 13,
    [EnumMember(Value = "[14] = PreliminaryReceipt")]
    PreliminaryReceipt = 14,
    [EnumMember(Value = "[15] = PaymentReceipt")]
    PaymentReceipt = 15,
    [EnumMember(Value = "[80] = LongTermOrder")]
    LongTermOrder = 80,
    [EnumMember(Value = "[90] = OpeningBalance")]
    OpeningBalance = 90,
    [EnumMember(Value = "[98] = CashCheck")]
    CashCheck = 98,
    [EnumMember(Value = "[99] = EndOfDay")]
    EndOfDay = 99,
    [EnumMember(Value = "[100] = Inventory")]
    Inventory = 100,
    [EnumMember(Value = "[101] = Purchase")]
    Purchase = 101,

    /// <summary>
    /// Internal types for mapping only
    /// </summary>
    [EnumMember(Value = "[1000] = NullReceipt")]
    NullReceipt = 1000,
    /// <summary>
    /// Like NullReceipt, these 1000-range values are used internally for mapping.
    /// </summary>
    [EnumMember(Value = "[1001] = PrintingReceipt")]
    PrintingReceipt = 1001,
    [EnumMember(Value = "[1002] = AuditLog")]
    AuditLog = 1002,

    /// <summary>
    /// Kept in its own block at 1100, apart from the internal mapping types.
    /// </summary>
    [EnumMember(Value = "[1100] = MiscellaneousNonFiscal")]
    MiscellaneousNonFiscal = 1100,

    // Named by the code but declared in no copy of this enum; numbered after the existing members.
    [EnumMember(Value = "[1101] = ActivationReceipt")]
    ActivationReceipt = 1101,
    [EnumMember(Value = "[1102] = BankingCancellationReceipt")]
    BankingCancellationReceipt = 1102,
    [EnumMember(Value = "[1103] = BankingReceipt")]
    BankingReceipt = 1103,
    [EnumMember(Value = "[1104] = BankingWithdrawalReceipt")]
    BankingWithdrawalReceipt = 1104,
    [EnumMember(Value = "[1105] = BookingReceipt")]
    BookingReceipt = 1105,
    [EnumMember(Value = "[1106] = CashbookChangeBalance")]
    CashbookChangeBalance = 1106,
    [EnumMember(Value = "[1107] = CashbookChangeCashPosition")]
    CashbookChangeCashPosition = 1107,
    [EnumMember(Value = "[1108] = CashbookRegister")]
    CashbookRegister = 1108,
    [EnumMember(Value = "[1109] = Closing")]
    Closing = 1109,
    [EnumMember(Value = "[1110] = ClosingBook")]
    ClosingBook = 1110,
    [EnumMember(Value = "[1111] = EndCash")]
    EndCash = 1111,
    [EnumMember(Value = "[1112] = Entry")]
    Entry = 1112,
    [EnumMember(Value = "[1113] = ExchangeReceipt")]
    ExchangeReceipt = 1113,
    [EnumMember(Value = "[1114] = Exit")]
    Exit = 1114,
    [EnumMember(Value = "[1115] = ExportVoucher")]
    ExportVoucher = 1115,
    [EnumMember(Value = "[1116] = ExternalVoucherReceipt")]
    ExternalVoucherReceipt = 1116,
    [EnumMember(Value = "[1117] = FailedBankingTransferReceipt")]
    FailedBankingTransferReceipt = 1117,
    [EnumMember(Value = "[1118] = Final")]
    Final = 1118,
    [EnumMember(Value = "[1119] = GiftCardReceipt")]
    GiftCardReceipt = 1119,
    [EnumMember(Value = "[1120] = GoodReceipt")]
    GoodReceipt = 1120,
    [EnumMember(Value = "[1121] = Normal")]
    Normal = 1121,
    [EnumMember(Value = "[1122] = OpenReceipt")]
    OpenReceipt = 1122,
    [EnumMember(Value = "[1123] = OpeningStock")]
    OpeningStock = 1123,
    [EnumMember(Value = "[1124] = OrderCashOut")]
    OrderCashOut = 1124,
    [EnumMember(Value = "[1125] = Paragon")]
    Paragon = 1125,
    [EnumMember(Value = "[1126] = RechargeReceipt")]
    RechargeReceipt = 1126,
    [EnumMember(Value = "[1127] = RefundReceipt")]
    RefundReceipt = 1127,
    [EnumMember(Value = "[1128] = StartCash")]
    StartCash = 1128,
    [EnumMember(Value = "[1129] = StartReceipt")]
    StartReceipt = 1129,
    [EnumMember(Value = "[1130] = Storno")]
    Storno = 1130,
    [EnumMember(Value = "[1131] = Storno1")]
    Storno1 = 1131,
    [EnumMember(Value = "[1132] = String")]
    String = 1132,
    [EnumMember(Value = "[1133] = StringCancelling")]
    StringCancelling = 1133,
    [EnumMember(Value = "[1134] = Training")]
    Training = 1134,
    [EnumMember(Value = "[1135] = TrainingReturn")]
    TrainingReturn = 1135,
    [EnumMember(Value = "[1136] = VoucherReceipt")]
    VoucherReceipt = 1136,
}
