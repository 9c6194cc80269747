/*
 * Holds the VAT figures of one tax line: identification, label, one or two rates with their
 * amounts, and the net and gross sums.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentTaxPosition
    {
        public int VatIdentification { get; set; }

        public string VatLabel { get; set; }

        public decimal VatPercent1 { get; set; }

        public decimal? VatPercent2 { get; set; }

        public decimal VatAmount { get; set; }

        public decimal? VatAmount2 { get; set; }

        public decimal NetAmount { get; set; }

        public decimal GrossAmount { get; set; }

        /// <summary>
        /// Negates VatAmount, NetAmount and GrossAmount while the rates stay unchanged, so a gross
        /// of 12.00 becomes -12.00.
        /// </summary>
        public void Revert()
        {
            this.VatAmount = this.VatAmount * -1;
            this.NetAmount = this.NetAmount * -1;
            this.GrossAmount = this.GrossAmount * -1;
        }
    }
}
