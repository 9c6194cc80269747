/*
 * Carries the values kept for one security-module document: its type, numbers, hash, per-document
 * amounts, running totals and base counters. Only the document type is fixed by the constructor;
 * every other value is set afterwards.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    public class SmDocumentInfoBase
    {
        /// <summary>
        /// The type is taken once here and cannot be changed later.
        /// </summary>
        public SmDocumentInfoBase(IekaDocumentType documentType)
        {
            IekaDocumentType = documentType;
        }

        public IekaDocumentType IekaDocumentType { get; }

        public Int32 FiscalDayNumber { get; set; }

        public DateTime DateTime { get; set; }

        public Int32 DocNumber { get; set; }

        public Int32 GeneralDocNumber { get; set; }

        public Byte[] Hash { get; set; }

        /// <summary>
        /// The Gt amounts are running totals, while PayoutAmount, SalesAmount and SalesTaxAmount
        /// are the amounts for this document alone.
        /// </summary>
        public Decimal GtPayoutAmount { get; set; }

        public Decimal GtSalesAmount { get; set; }

        public Decimal GtSalesTaxAmount { get; set; }

        public Decimal PayoutAmount { get; set; }

        public Decimal SalesAmount { get; set; }

        public Decimal SalesTaxAmount { get; set; }

        public Int32 BaseGeneralDocumentNo { get; set; }

        public Int32 BaseFiscalDocumentNo { get; set; }

        public Int32 BaseNonFiscalDocumentNo { get; set; }

        public Int32 BaseZReportNo { get; set; }
    }
}
