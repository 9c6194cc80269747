/*
 * Per-VAT-rate summary of a document, holding an identification, a label, the rate, and the tax,
 * net and gross amounts.
 */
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

        /// <summary>
        /// Negates only the three amounts; identification, label and rate stay the same, so a
        /// reverted position keeps its VAT rate.
        /// </summary>
        public void Revert()
        {
            this.VatAmount *= -1;
            this.NetAmount *= -1;
            this.GrossAmount *= -1;
        }
    }
}
