using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// The EnumMember text, e.g. "[1] = Predecessor", is the serialized form for serializers that
    /// honor the attribute. The bracketed index repeats the implicit numeric value, so reordering
    /// members puts the two out of step.
    /// </summary>
    public enum ReferenceType
    {
        /// <summary>
        /// Specifies that the current document is a cancellation of a reference document.
        /// </summary>
        [EnumMember(Value = "[0] = Cancellation")] Cancellation,

        /// <summary>
        /// Specifies that the current document is a predecessor document to a reference document.
        /// </summary>
        [EnumMember(Value = "[1] = Predecessor")] Predecessor,

        /// <summary>
        /// Specifies that a reference document is reprinted.
        /// </summary>
        [EnumMember(Value = "[2] = Reprint")] Reprint
    }

    /// <summary>
    /// Values are implicit, Cash = 0 through CreditNote = 15, so inserting or reordering members
    /// shifts every later number. None ("Other") is 8, not zero; default(PaymentType) is Cash. With
    /// no EnumMember attributes, name-based serialization writes the member names.
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// Cash
        /// </summary>
        Cash,

        /// <summary>
        /// EC / maestro / e-banking card
        /// </summary>
        EcCard,

        /// <summary>
        /// Internationally usable credit card (e.g. Visa, Mastercard, American Express, Diners Club)
        /// </summary>
        CreditCard,

        /// <summary>
        /// Gift certificate, single-purpose voucher
        /// </summary>
        SinglePurposeVoucher,

        /// <summary>
        /// Multi-purpose voucher
        /// </summary>
        MultiPurposeVoucher,

        /// <summary>
        /// Payment provider like PayPal, payment on account
        /// </summary>
        PaymentProvider,

        /// <summary>
        /// Deposit (on food packaging and beverage bottles)
        /// </summary>
        Deposit,

        /// <summary>
        /// No payment (e.g. consulting)
        /// </summary>
        NoCash,

        /// <summary>
        /// Other
        /// </summary>
        None,

        /// <summary>
        /// Cryptocurrency
        /// </summary>
        Crypto,

        /// <summary>
        /// Payment via mobile applications such as Google Pay, Apple Pay, Samsung Pay, etc.
        /// </summary>
        MobilePhoneApps,

        /// <summary>
        /// The payment is tracked between a company's bank accounts.
        /// </summary>
        BankAccount,

        /// <summary>
        /// Points which were earned by customers physically collecting a customer card.
        /// This type of payment method is for points/amounts reduction.
        /// It cannot be used for a paid deposit.
        /// </summary>
        CustomerCard,

        /// <summary>
        /// Points which were earned by customers based on their personal information and loyalty program.
        /// This type of payment method is for points/amounts reduction.
        /// It cannot be used for a paid deposit.
        /// </summary>
        Loyalty,

        /// <summary>
        /// Paper cheque
        /// </summary>
        Cheque,

        /// <summary>
        /// Credit note (proof of overpayment)
        /// </summary>
        CreditNote
    }

    /// <summary>
    /// Same convention as ReferenceType: implicit values 0 to 6 with matching bracketed indices in
    /// the EnumMember text. Append new members at the end to keep both in step.
    /// </summary>
    public enum PayOutType
    {
        /// <summary>
        /// Cleaning material
        /// </summary>
        [EnumMember(Value = "[0] = CleaningMaterial")] CleaningMaterial,

        /// <summary>
        ///Office supplies
        /// </summary>
        [EnumMember(Value = "[1] = OfficeSupplies")] OfficeSupplies,

        /// <summary>
        /// Postage
        /// </summary>
        [EnumMember(Value = "[2] = PostalFee")] PostalFee,

        /// <summary>
        /// Salary
        /// </summary>
        [EnumMember(Value = "[3] = Salary")] Salary,

        /// <summary>
        /// Wages
        /// </summary>
        [EnumMember(Value = "[4] = Wages")] Wages,

        /// <summary>
        /// Goods purchasing
        /// </summary>
        [EnumMember(Value = "[5] = BuyGoods")] BuyGoods,

        /// <summary>
        /// Other
        /// </summary>
        [EnumMember(Value = "[6] = OtherCosts")] OtherCosts
    }

    /// <summary>
    /// Numbering has gaps: 0 to 2, then 10 to 13, then 20, so 3 to 9 and 14 to 19 are not defined
    /// members. Keep the explicit values when adding members, and note that
    /// default(ReturnReasonType) is UserMistake.
    /// </summary>
    public enum ReturnReasonType
    {
        /// <summary>
        /// Mistakenly booked
        /// </summary>
        UserMistake,

        /// <summary>
        /// Master data wrongly set up in the article administration
        /// </summary>
        MasterDataWrong,

        /// <summary>
        /// Item not in stock
        /// </summary>
        ItemNotInStock,

        /// <summary>
        /// Customer complaint
        /// </summary>
        CustomerComplaint = 10,

        /// <summary>
        /// Customer return
        /// </summary>
        CustomerReturn = 11,

        /// <summary>
        /// Discount / commission to seller
        /// </summary>
        CustomerDiscount = 12,

        /// <summary>
        /// Customer master data incorrect
        /// </summary>
        CustomerDataWrong = 13,

        /// <summary>
        /// Technical mystery shopping
        /// </summary>
        TechnicalMysteryShopping = 20
    }
}
