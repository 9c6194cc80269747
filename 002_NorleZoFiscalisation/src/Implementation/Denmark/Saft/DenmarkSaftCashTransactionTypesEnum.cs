namespace NorleZo.Fiscalisation.Implementation.Denmark.Saft
{
    /// <summary>
    /// The cash transaction kinds the mapper sorts a SAF-T transaction into; each maps to its
    /// <see cref="CashTransactionType"/> code.
    /// </summary>
    public enum DenmarkSaftCashTransactionTypesEnum
    {
        CashSale,
        CreditSale,
        Purchase,
        Payment,
        ReceivingPayment,
        ReturnPayment,
        CashDeclaration,
        CashDifference,
        Correction,
        OutPayment,
        InPayment,
        TradeInExchange,
        ReturnProducts,
        InventoryStock,
        CashAndCreditSale,
        CashSaleAndReturn,
        CreditSaleAndReturn,
        Other
    }
}
