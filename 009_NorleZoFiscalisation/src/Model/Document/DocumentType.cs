/*
 * Numbers the document kinds a client can issue. Each has a data contract label "[n] = Name"
 * repeating its value, and the country properties use this enum for their supported, fiscal and
 * start document types. Sales documents take 0 to 2, cash movements 10 and 11, order and payment
 * documents 12 to 15, and day and stock documents run up to 101.
 */
using NorleZo.Fiscalisation.Entities;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum DocumentType
    {
        /// <summary>
        /// Only this member carries HelpInformation text.
        /// </summary>
        [EnumMember(Value = "[0] = " + nameof(Receipt))]
        [HelpInformation("This type represents a receipt.")]
        Receipt = 0,
        [EnumMember(Value = "[1] = " + nameof(Invoice))]
        Invoice = 1,
        [EnumMember(Value = "[2] = " + nameof(DeliveryNote))]
        DeliveryNote = 2,
        [EnumMember(Value = "[10] = " + nameof(PayOut))]
        PayOut = 10,
        [EnumMember(Value = "[11] = " + nameof(PayIn))]
        PayIn = 11,
        [EnumMember(Value = "[12] = " + nameof(ProformaInvoice))]
        ProformaInvoice = 12,
        [EnumMember(Value = "[13] = " + nameof(CustomerOrder))]
        CustomerOrder = 13,
        [EnumMember(Value = "[14] = " + nameof(PreliminaryReceipt))]
        PreliminaryReceipt = 14,
        [EnumMember(Value = "[15] = " + nameof(PaymentReceipt))]
        PaymentReceipt = 15,
        [EnumMember(Value = "[80] = " + nameof(LongTermOrder))]
        LongTermOrder = 80,
        [EnumMember(Value = "[90] = " + nameof(OpeningBalance))]
        OpeningBalance = 90,
        [EnumMember(Value = "[98] = " + nameof(CashCheck))]
        CashCheck = 98,
        [EnumMember(Value = "[99] = " + nameof(EndOfDay))]
        EndOfDay = 99,
        [EnumMember(Value = "[100] = " + nameof(Inventory))]
        Inventory = 100,
        [EnumMember(Value = "[101] = " + nameof(Purchase))]
        Purchase = 101,

        //Non fiscalisation documents
        [EnumMember(Value = "[1000] = " + nameof(NullReceipt))]
        NullReceipt = 1000,
        [EnumMember(Value = "[1001] = " + nameof(PrintingReceipt))]
        PrintingReceipt = 1001,

        [EnumMember(Value = "[1002] = " + nameof(AuditLog))]
        AuditLog = 1002,

        [EnumMember(Value = "[1100] = " + nameof(MiscellaneousNonFiscal))]
        MiscellaneousNonFiscal = 1100
    }

}
