namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Values are persisted numerically, so extend the list by appending members at the end. Cash is
/// value 0 and is the default.
/// </summary>
public enum PaymentType
{
    Cash = 0,

    EcCard = 1,

    CreditCard = 2,

    SinglePurposeVoucher = 3,

    // aka. Multi-Pupose-Vouchers
    MultiPurposeVoucher = 4,

    PaymentProvider = 5,

    Deposit = 6,

    NoCash = 7,

    /// <summary>
    /// None is value 8, not zero, so a default-initialized value means Cash, not "no payment".
    /// </summary>
    None = 8,

    Crypto = 9,

    /// <summary>
    /// The price was integrated on the cellphone operator invoice, or the operator has redirected to mobile phone.
    /// </summary>
    MobilePhoneApps = 10,

    /// <summary>
    /// Advanced payment via bank transfer (pro forma)
    /// </summary>
    BankAccount = 11,

    /// <summary>
    /// Funds was transferred on a barcode-based customer card.
    /// </summary>
    CustomerCard = 12,
    
    Loyalty = 13,

    Cheque = 14,

    CreditNote = 15,

    /// <summary>
    /// Voucher of a ticket (meal or similar) accepted as payment.
    /// </summary>
    TicketVoucher = 16,

    /// <summary>
    /// Voucher of a free value accepted as payment.
    /// </summary>
    FreeValueVoucher = 17,

    /// <summary>
    /// Paid by invoice (on account); the end-of-day document sums the day's invoices under it.
    /// </summary>
    Invoice = 18,

    FundOnAccountAdjustment = 19, // used by Germany
    CashCard = 20, // used by Lithuania
    EFT = 21, // used by Lithuania
    MobilePayment = 22, // used by Lithuania
    NonCommercialCredit = 23, // used by Lithuania
    OnTheHookCard = 24, // used by Lithuania
    PaymentAccount6 = 25, // used by Lithuania
    TicketRestaurant = 26, // used by Lithuania
    TipsGratuity = 27, // used by Slovakia
    OtherPayments = 28, // used by Slovakia
    DeductionForConversion = 29, // used by Serbia
    CreditSale = 30, // used by SAF-T (Saft)
    Card = 31, // used by Portugal
    VoucherValue = 32, // used by Portugal
    BonusCard = 33, // used by Portugal
    Bon = 34, // used by Portugal
    OtherBonus = 35, // used by Portugal
    Coupon = 36, // used by Portugal
    BankTransfer = 37, // used by Portugal
    Credit = 38, // used by Portugal
    Debit = 39, // used by Portugal
    Debt = 40, // used by Portugal
    Other = 41, // used by Portugal
    papierCadeaux = 42, // used by Canada
    PortefeuilleElectronique = 43, // used by Canada
    portefeuilleElectroniqueClient = 44, // used by Canada
    fundsTransfer = 45, // used by Canada
    MembershipLoyalty = 46, // used by Canada
    Unknown = 47, // used by Canada
}
