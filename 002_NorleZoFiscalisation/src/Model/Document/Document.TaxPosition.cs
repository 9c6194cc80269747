/*
 * Holds one row of VAT totals: the VAT identification and label, a percentage, and the VAT, net
 * and gross amounts.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentTaxPosition
    {
        public int VatIdentification { get; set; }
        public string VatLabel { get; set; }
        public decimal VatPercent1 { get; set; }
        public decimal VatAmount { get; set; }
        public decimal NetAmount { get; set; }
        public decimal GrossAmount { get; set; }
    }
}
