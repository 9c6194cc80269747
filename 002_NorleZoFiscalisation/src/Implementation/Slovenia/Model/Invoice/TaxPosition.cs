/*
 * One VAT row made of rate, taxable base and tax amount. Each value is written with exactly two
 * decimals, so a rate of 22 becomes 22.00.
 */
using NorleZo.Fiscalisation.Implementation.Slovenia.Converter;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice
{
    public class TaxPosition
    {
        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal TaxRate { get; set; }

        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal TaxableAmount { get; set; }

        [JsonConverter(typeof(DecimalFormatConverter))]
        public decimal TaxAmount { get; set; }
    }

}
