/*
 * A flat record with no behaviour, describing one position of a document. It holds the document's
 * identity, store and terminal, book date (kept as text), training flag and fiscal number, plus
 * the position's item, quantity and unit, VAT rate, and net and gross values; the numeric fields
 * are nullable.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class Dep131Line
    {
        public Guid UniqueClientId { get; set; }
        public string DocumentType { get; set; }
        public string BookDate { get; set; }
        public string StoreNumber { get; set; }
        public string TerminalNumber { get; set; }
        public string DocumentId { get; set; }
        public string FiscalDocumentNumber { get; set; }
        public Guid? DocumentGuid { get; set; }
        public bool IsTraining { get; set; }
        public string PosNumber { get; set; }
        public string PositionType { get; set; }
        public string ItemId { get; set; }
        public string ItemCaption { get; set; }
        public decimal? Quantity { get; set; }
        public string QuantityUnit { get; set; }
        public decimal? VatPercent { get; set; }
        public decimal? NetValue { get; set; }
        public decimal? GrossValue { get; set; }
    }
}
