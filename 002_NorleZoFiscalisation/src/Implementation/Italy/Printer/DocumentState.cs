/*
 * Holds the state of a printed document as plain settable properties with no logic;
 * PrinterBase.GetLastDocumentState declares it as its return type.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public class DocumentState
    {
        /// <summary>
        /// Amounts are nullable, so they can stay unset, unlike DocumentDate, which defaults to
        /// DateTime.MinValue.
        /// </summary>
        public int? TotalDocumentAmount { get; set; }
        public int? TotalVatAmount { get; set; }
        public DateTime DocumentDate { get; set; }
        public string ZNumber { get; set; }
        public string DocNumber { get; set; }
        public bool InstantLotteryDataMatrix { get; set; }
        public string LotteryCode { get; set; }

        public string DocumentType { get; set; }
        public string UUId { get; set; }
    }
}
