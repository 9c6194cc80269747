using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// The cash register consists the brand, modelname, serial number and currencyisocode
    /// </summary>
    public class CashRegister : ConfigurationValidationBase
    {
        /// <summary>
        /// Null values are omitted from JSON so obsolete or optional fields do not appear empty.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete("GetUniqueCashRegister replaced this value.")]
        public string Id { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [GermanFiscalisationRequired]
        public string Brand { get; set; }

        /// <returns>string</returns>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [GermanFiscalisationRequired]
        public string Modelname { get; set; }

        public string SerialNumber { get; set; }

        /// <returns>string enum of ISO 4217</returns>
        [Required]
        public string CurrencyIsoCode { get; set; }

        /// <returns>software used on the cash register</returns>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [FranceFiscalisationRequired]
        public Software Software { get; set; }
    }
}
