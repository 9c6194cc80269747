/*
 * Running totals of sales, net sales and returns; each is null when not set.
 */
namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftGrandTotal
    {
        public decimal? Sales { get; set; }
        public decimal? SalesNet { get; set; }
        public decimal? Returns { get; set; }
    }
}
