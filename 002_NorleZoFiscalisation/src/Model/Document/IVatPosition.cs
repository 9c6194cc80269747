namespace NorleZo.Fiscalisation.Model.Document
{
    // a numbered position with VAT
    public interface IVatPosition
    {
        /// <summary>
        /// Number of the position within its document.
        /// </summary>
        int PositionNumber { get; set; }

        // reference to VAT class
        int VatIdentification { get; set; }

        /// <summary>
        /// For example, at 20 percent a net value of 100 gives a tax value of 20 and a gross value
        /// of 120.
        /// </summary>
        decimal VatPercent { get; set; }

        // resulting value (excl. VAT)
        decimal NetValue { get; set; }

        // resulting value (incl. VAT)
        decimal GrossValue { get; set; }

        // resulting VAT amount
        decimal TaxValue { get; set; }

        /// <summary>
        /// Identifier passed on to accounting.
        /// </summary>
        string AccountingIdentifier { get; set; }
    }
}
