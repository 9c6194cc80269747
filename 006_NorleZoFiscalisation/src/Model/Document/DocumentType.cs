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
}
