/*
 * Invoice payload sent inside an InvoiceRequest. Both amounts go through DecimalFormatConverter,
 * so they are written with exactly two decimals. Only the customer VAT number and the reference
 * list are omitted when null; everything else is always written.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Slovenia.Converter;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class Invoice
    {
        public int TaxNumber { get; set; }
        /// <summary>
        /// When serialized through RequestMessage, this is written as yyyy-MM-ddTHH:mm:ss, with no
        /// fraction or offset.
        /// </summary>
        public DateTime IssueDateTime { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerVATNumber { get; set; }
        public string NumberingStructure { get; set; }
        public InvoiceIdentifier InvoiceIdentifier { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ReferenceInvoice> ReferenceInvoice { get; set; }

        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal InvoiceAmount { get; set; }

        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// Each entry holds the VAT list of TaxPosition rows for one seller.
        /// </summary>
        public List<InvoiceVat> TaxesPerSeller { get; set; }

        public int OperatorTaxNumber { get; set; }
        public string ProtectedID { get; set; }
    }
}
