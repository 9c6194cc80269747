/*
 * Cash transaction type codes with explicit values 11001 to 11017 in sequence and Other at 11999;
 * each member's number, not its position, is its value.
 */
namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public enum CashTransactionType
    {
        CashSale = 11001,
        CreditSale = 11002,
        Purchase = 11003,
        Payment = 11004,
        ReceivingPayment = 11005,
        ReturnPayment = 11006,
        CashDeclaration = 11007,
        CashDifference = 11008,
        Correction = 11009,
        OutPayment = 11010,
        InPayment = 11011,
        TradeInExchange = 11012,
        ReturnProducts = 11013,
        InventoryStock = 11014,
        CashAndCreditSale = 11015,
        CashSaleAndReturn = 11016,
        CreditSaleAndReturn = 11017,
        Other = 11999,
    }
}
