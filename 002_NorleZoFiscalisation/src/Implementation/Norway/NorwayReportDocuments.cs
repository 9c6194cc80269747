/*
 * Classifies document types for Norwegian reporting: StatesGrandTotals combines the X-report and
 * Z-report checks, so any other type yields false, and the three string constants supply the grand
 * total field keys.
 */
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Norway
{
    /// <summary>
    /// Norwegian report documents: X-report and Z-report, the documents that state grand totals.
    /// </summary>
    internal static class NorwayReportDocuments
    {
        internal const string GrandTotalSalesField = "GrandTotalSales";
        internal const string GrandTotalReturnField = "GrandTotalReturn";
        internal const string GrandTotalSalesNetField = "GrandTotalSalesNet";

        internal static bool IsXReport(DocumentType documentType)
        {
            return documentType == DocumentType.XReport;
        }

        internal static bool IsZReport(DocumentType documentType)
        {
            return documentType == DocumentType.ZReport;
        }

        /// <summary>
        /// Both checks compare by enum equality, so a new report type counts here only if it is
        /// added to this expression.
        /// </summary>
        internal static bool StatesGrandTotals(DocumentType documentType)
        {
            return IsXReport(documentType) || IsZReport(documentType);
        }
    }
}
