/*
 * Payment means, from cash and cards to vouchers, crypto and credit notes; implicit values run
 * from 0 for Cash to 15 for CreditNote.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum PaymentType
    {
        Cash,
        EcCard,
        CreditCard,
        SinglePurposeVoucher,
        MultiPurposeVoucher,
        PaymentProvider,
        Deposit,
        NoCash,
        None,
        Crypto,
        MobilePhoneApps,
        BankAccount,
        CustomerCard,
        Loyalty,
        Check,
        CreditNote
    }
}
