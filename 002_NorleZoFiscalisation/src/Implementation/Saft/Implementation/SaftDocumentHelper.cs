/*
 * Extension that derives the fiscal year containing a SAF-T document's earliest book date from the
 * configured start month.
 */
using System;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public static class SaftDocumentHelper
    {
        /// <summary>
        /// Returns null for a null document. BookDates must not be empty and FiscalYearStartMonth
        /// must lie in 1 to 12, otherwise Min or the DateTime constructor throws.
        /// </summary>
        public static SaftFiscalYearDate GetFiscalYearDate(this SaftDocument saftDocument)
        {
            if (saftDocument == null)
            {
                return null;
            }
            var result = new SaftFiscalYearDate();
            var dateTime = saftDocument.BookDates.Min().DateTime;
            var fiscalYearStartMonth = saftDocument.GeneralInfo.FiscalYearStartMonth;
            // Starts current year
            if (dateTime.Month >= fiscalYearStartMonth)
            {
                result.FiscalYearStartDate = new DateTime(dateTime.Year, fiscalYearStartMonth, 1);
                result.FiscalYearEndDate = new DateTime(dateTime.Year + 1, fiscalYearStartMonth, 1).AddDays(-1);
            }
            else
            {
                result.FiscalYearStartDate = new DateTime(dateTime.Year - 1, fiscalYearStartMonth, 1);
                result.FiscalYearEndDate = new DateTime(dateTime.Year, fiscalYearStartMonth, 1).AddDays(-1);
            }

            // Example: with start month 7 and an earliest date in month 3 of year Y, the fiscal
            // year runs from the 1st of month 7 of Y-1 to the last day of month 6 of Y, labelled
            // "Y-1-Y". With start month 1, both ends fall in one year and the label is just "Y".
            if (result.FiscalYearStartDate.Year == result.FiscalYearEndDate.Year)
            {
                result.FiscalYear = result.FiscalYearStartDate.Year.ToString();
            }
            else
            {
                result.FiscalYear = $"{result.FiscalYearStartDate.Year}-{result.FiscalYearEndDate.Year}";
            }

            return result;
        }

        
    }
}
