/*
 * Plain data holder for one fiscal year's start date, end date and label.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftFiscalYearDate
    {
        public DateTime FiscalYearStartDate { get; set; }
        public DateTime FiscalYearEndDate { get; set; }
        public string FiscalYear { get; set; }
    }
}
