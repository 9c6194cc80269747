/*
 * Normalizes requested SAF-T bounds for the daily and monthly workflows and maps each workflow
 * type to its extraction type; any other type leaves dates unchanged and maps to Undefined.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft
{
    public static class PortugalSaftDateHelper
    {
        public static DateTime GetFromDate(DateTime fromDate, SaftWorkflowManagerTypesEnum saftWorkflowManagerType)
        {
            switch (saftWorkflowManagerType)
            {
                case SaftWorkflowManagerTypesEnum.ByDate_Daily:
                    return fromDate.Date;
                
                case SaftWorkflowManagerTypesEnum.ByDate_Monthly:
                    return new DateTime(fromDate.Year, fromDate.Month, 1);
                
                default:
                    return fromDate;
            }
        }

        /// <summary>
        /// Daily ends at the last millisecond of the day and Monthly at the last millisecond of
        /// toDate's month; e.g. a toDate on the 10th of a past month yields 23:59:59.999 on that
        /// month's last day. When toDate is today by the local clock, the current moment is used
        /// instead, so no future time is requested.
        /// </summary>
        public static DateTime GetToDate(DateTime toDate, SaftWorkflowManagerTypesEnum saftWorkflowManagerType)
        {
            switch (saftWorkflowManagerType)
            {
                case SaftWorkflowManagerTypesEnum.ByDate_Daily:
                    return toDate.Date == DateTime.Now.Date ? DateTime.Now : toDate.Date.AddDays(1).AddMilliseconds(-1);

                case SaftWorkflowManagerTypesEnum.ByDate_Monthly:
                    return toDate.Date == DateTime.Now.Date ? DateTime.Now : new DateTime(toDate.Year, toDate.Month, 1).AddMonths(1).AddMilliseconds(-1);

                default:
                    return toDate;
            }
        }

        public static SaftDataExtractionTypesEnum MapDataExtractionType(SaftWorkflowManagerTypesEnum saftWorkflowManagerType)
        {
            switch (saftWorkflowManagerType)
            {
                case SaftWorkflowManagerTypesEnum.ByDate_Daily:
                    return SaftDataExtractionTypesEnum.Daily;

                case SaftWorkflowManagerTypesEnum.ByDate_Monthly:
                    return SaftDataExtractionTypesEnum.Monthly;

                default:
                    return SaftDataExtractionTypesEnum.Undefined;
            }
        }
    }
}
