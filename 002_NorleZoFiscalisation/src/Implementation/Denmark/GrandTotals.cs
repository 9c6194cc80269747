/*
 * Holds three decimal totals as plain settable properties, with no checks or calculations.
 */
namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public class GrandTotals
    {
        public decimal GrandTotalSales { get; set; }
        public decimal GrandTotalSalesNet { get; set; }
        public decimal GrandTotalReturn { get; set; }
    }
}
