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
    [EnumMember(Value = "[1137] = CasinoInvoice")]
    CasinoInvoice = 1137, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[1138] = CashReferenceDocument")]
    CashReferenceDocument = 1138, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[1139] = CashDepositReferenceDocument")]
    CashDepositReferenceDocument = 1139, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[1140] = CashWithdrawalReferenceDocument")]
    CashWithdrawalReferenceDocument = 1140, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[1141] = CurrencyMovement")]
    CurrencyMovement = 1141, // used by Bulgaria, Romania, Poland (Flink)
    [EnumMember(Value = "[1142] = BillFiscal")]
    BillFiscal = 1142, // used by Spain (Verifactu)
    [EnumMember(Value = "[1143] = BillFiscalClosing")]
    BillFiscalClosing = 1143, // used by Spain (Verifactu)
    [EnumMember(Value = "[1144] = InternalTransaction")]
    InternalTransaction = 1144, // used by Germany
    [EnumMember(Value = "[1145] = StartOfDay")]
    StartOfDay = 1145, // used by Germany
    [EnumMember(Value = "[1146] = MoneyTransfer")]
    MoneyTransfer = 1146, // used by Germany
    [EnumMember(Value = "[1147] = AccountingVoucher")]
    AccountingVoucher = 1147, // used by Germany
    [EnumMember(Value = "[1148] = BuildingOrder")]
    BuildingOrder = 1148, // used by Lithuania
    [EnumMember(Value = "[1149] = CashBalance")]
    CashBalance = 1149, // used by Hungary
    [EnumMember(Value = "[1150] = CashCollection")]
    CashCollection = 1150, // used by Lithuania
    [EnumMember(Value = "[1151] = CashDeposit")]
    CashDeposit = 1151, // used by Lithuania
    [EnumMember(Value = "[1152] = CashInternBooking")]
    CashInternBooking = 1152, // used by Lithuania
    [EnumMember(Value = "[1153] = CashWithdrawal")]
    CashWithdrawal = 1153, // used by Lithuania
    [EnumMember(Value = "[1155] = FinalInvoice")]
    FinalInvoice = 1155, // used by Lithuania
    [EnumMember(Value = "[1157] = FiscalRecordReprint")]
    FiscalRecordReprint = 1157, // used by Lithuania
    [EnumMember(Value = "[1160] = NonCashPosting")]
    NonCashPosting = 1160, // used by Lithuania
    [EnumMember(Value = "[1161] = NonFiscal")]
    NonFiscal = 1161, // used by Italy
    [EnumMember(Value = "[1162] = NonFiscalDocument")]
    NonFiscalDocument = 1162, // used by Lithuania
    [EnumMember(Value = "[1164] = Open")]
    Open = 1164, // used by Italy
    [EnumMember(Value = "[1165] = PartialInvoice")]
    PartialInvoice = 1165, // used by Lithuania
    [EnumMember(Value = "[1166] = Payment")]
    Payment = 1166, // used by Lithuania
    [EnumMember(Value = "[1167] = ProformaInvoiceBeforeSale")]
    ProformaInvoiceBeforeSale = 1167, // used by Lithuania
    [EnumMember(Value = "[1168] = RemovalToSafe")]
    RemovalToSafe = 1168, // used by Italy
    [EnumMember(Value = "[1169] = Report")]
    Report = 1169, // used by Lithuania
    [EnumMember(Value = "[1170] = ReverseOrderCreation")]
    ReverseOrderCreation = 1170, // used by Italy
    [EnumMember(Value = "[1172] = Signing")]
    Signing = 1172, // used by Hungary
    [EnumMember(Value = "[1173] = SubsequentBill")]
    SubsequentBill = 1173, // used by Lithuania
    [EnumMember(Value = "[1174] = TrainingReceipt")]
    TrainingReceipt = 1174, // used by Lithuania
    [EnumMember(Value = "[1175] = Void")]
    Void = 1175, // used by Canada
    [EnumMember(Value = "[1176] = BuyVoid")]
    BuyVoid = 1176, // used by Slovakia
    [EnumMember(Value = "[1177] = SaleVoid")]
    SaleVoid = 1177, // used by Slovakia
    [EnumMember(Value = "[1178] = RefundVoid")]
    RefundVoid = 1178, // used by Slovakia
    [EnumMember(Value = "[1179] = RefundReturnVoid")]
    RefundReturnVoid = 1179, // used by Slovakia
    [EnumMember(Value = "[1180] = BankTransaction")]
    BankTransaction = 1180, // used by Slovakia
    [EnumMember(Value = "[1181] = Order")]
    Order = 1181, // used by Slovakia
    [EnumMember(Value = "[1182] = Quotation")]
    Quotation = 1182, // used by Slovakia
    [EnumMember(Value = "[1183] = ChangeCertificate")]
    ChangeCertificate = 1183, // used by Slovakia
    [EnumMember(Value = "[1184] = PartialInvoiceCreditNote")]
    PartialInvoiceCreditNote = 1184, // used by Slovakia
    [EnumMember(Value = "[1185] = CorrectedPartialSaleInvoice")]
    CorrectedPartialSaleInvoice = 1185, // used by Slovakia
    [EnumMember(Value = "[1186] = OrderCancellation")]
    OrderCancellation = 1186, // used by Slovakia
    [EnumMember(Value = "[1187] = RoundingDifference")]
    RoundingDifference = 1187, // used by Slovakia
    [EnumMember(Value = "[1188] = FormNFRF")]
    FormNFRF = 1188, // used by Slovakia
    [EnumMember(Value = "[1189] = FormOR")]
    FormOR = 1189, // used by Slovakia
    [EnumMember(Value = "[1190] = FormOF")]
    FormOF = 1190, // used by Slovakia
    [EnumMember(Value = "[1191] = OnAccountReceipt")]
    OnAccountReceipt = 1191, // used by Slovakia
    [EnumMember(Value = "[1192] = SalesSettlementZero")]
    SalesSettlementZero = 1192, // used by Slovakia
    [EnumMember(Value = "[1193] = PaymentDepositSettlement")]
    PaymentDepositSettlement = 1193, // used by Slovakia
    [EnumMember(Value = "[1194] = PaymentDepositSettlementCancellation")]
    PaymentDepositSettlementCancellation = 1194, // used by Slovakia
    [EnumMember(Value = "[1195] = FiscalDay")]
    FiscalDay = 1195, // used by Slovakia
    [EnumMember(Value = "[1196] = OwnConsumption")]
    OwnConsumption = 1196, // used by Slovakia
    [EnumMember(Value = "[1197] = Undefined")]
    Undefined = 1197, // used by Greece
    [EnumMember(Value = "[1198] = PrePayment")]
    PrePayment = 1198, // used by Greece
    [EnumMember(Value = "[1199] = ProForma")]
    ProForma = 1199, // used by Sweden
    [EnumMember(Value = "[1200] = SaleReceipt")]
    SaleReceipt = 1200, // used by Sweden
    XReport = 1201, // used by Norway
    ZReport = 1202, // used by Norway
    NormalSale = 1203, // used by Norway
    CashAmount = 1204, // used by SAF-T (Saft)
    Revenue = 1205, // used by SAF-T (Saft)
    ReceiptPayment = 1206, // used by Denmark
    NonRefundableChit = 1207, // used by Denmark
    BillPayment = 1208, // used by Denmark
    CashReceipt = 1209, // used by Denmark
    MasterProforma = 1210, // used by Denmark
    CashRegisterMessage = 1211, // used by Denmark
    ControlClosing = 1212, // used by Denmark
    PaymentNote = 1213, // used by Portugal
    OrderReceipt = 1214, // used by Portugal
    TicketInvoice = 1215, // used by Portugal
    [EnumMember(Value = "[1216] = QuoteOrOrder")]
    QuoteOrOrder = 1216, // used by Canada
    [EnumMember(Value = "[1217] = Transfer")]
    Transfer = 1217, // used by Canada
    [EnumMember(Value = "[1218] = UserDocument")]
    UserDocument = 1218, // used by Canada
}
