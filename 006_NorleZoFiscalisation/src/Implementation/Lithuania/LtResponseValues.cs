/*
 * Holds day-level counts and amounts for cash drawer openings, sales, sales tax and cancelled
 * receipts, plus grand totals of sales and sales tax.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public class LtResponseValues
{
    public int DayCashDrawerOpenings { get; set; }
    public decimal DayTotalSalesAmount { get; set; }
    public decimal DayTotalSalesTaxAmount { get; set; }
    public int DayCanceledReceiptsDocumentsQuantity { get; set; }
    public decimal DayCanceledReceiptsDocumentsAmount { get; set; }
    public decimal GrandTotalOfSales { get; set; }
    public decimal GrandTotalOfSalesTax { get; set; }
}
