using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    /// <summary>
    /// Invoice Response with signed invoice code
    /// </summary>
    /// <remarks>
    /// Invoice response according to "XML_Schema_Fiskalizacija_v6.2"
    /// </remarks>
    public class InvoiceResponse
    {
        /// <summary>
        /// Invoice number
        /// </summary>
        /// <remarks>
        /// Number of the invoice in format NumberOfInvoice/NameOfPremiseID/NameOfVATArea (InvoiceCounter + "/" + BP + "/" + PP)
        /// </remarks>
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// RF Code
        /// </summary>
        /// <remarks>
        /// Returned QR Code that represents invoice verification number as Base64 encoded image
        /// </remarks>
        public string VerificationQRCode { get; set; }

        /// <summary>
        /// Invoice signing unit
        /// </summary>
        /// <remarks>
        /// Can be cut out of verification URL if contains signature value.
        /// </remarks>
        public string Signature { get; set; }

        /// <summary>
        /// URL for validating of the signed invoice
        /// </summary>
        /// <remarks>
        /// Example string: fpurl.suf.gov.rs/ZRK?messageId=EILXAAACAAAAAQCR9S7H7V3QQJWJHxTRIKBNHSAPZCPIZISPWVYBJQAAAAGAAAAAAA
        /// </remarks>
        public string VerificationUrl { get; set; }

        /// <summary>
        /// Number of invoice. (Compatible with audit print)
        /// </summary>
        public string InvoiceCounter { get; set; }

        /// <summary>
        /// Extension of invoice (Compatible with audit print)
        /// </summary>
        public string InvoiceCounterExtension { get; set; }

        /// <summary>
        /// Date in file format
        /// </summary>
        /// <remarks>
        /// Formatted according to xsd:dateTime. (Compatible with audit print)
        /// </remarks>
        public string SdcDateTime { get; set; }

        /// <summary>
        /// Tax rates
        /// </summary>
        /// <remarks>
        /// TaxItem rate specified in invoice. (Compatible with audit print)
        /// </remarks>
        public List<InvoiceResponseTaxItem> TaxItems { get; set; }
    }

    /// <summary>
    /// Invoice back info according to "Poseban obrazac_v2"
    /// </summary>
    public class InvoiceResponseTaxItem
    {
        /// <summary>
        /// 1 Tax alphabetical code. Compliant with code list "Elektronsko oporezivanje racuna standard" 8.3.8 electronic invoice taxation standard.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 2 Tax amount. Declared in tax header, therefore header totals can be verified.
        /// </summary>
        /// <remarks>
        /// ProductTaxItemSum: Amount of sold products that are taxable with the specified tax.
        /// </remarks>
        public decimal Amount { get; set; }

        /// <summary>
        /// 3 Tax rate
        /// </summary>
        public decimal Rate { get; set; }
    }
}
