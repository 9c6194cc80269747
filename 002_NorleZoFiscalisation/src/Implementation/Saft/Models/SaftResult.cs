/*
 * Wraps one generated report with a report number and a total count.
 */
namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftResult<T> where T : new()
    {
        public T SaftReport { get; set; }
        public int ReportNumber { get; set; }
        public int TotalCount { get; set; }
    }
}
