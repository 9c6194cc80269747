/*
 * Cash register settings checked through ConfigurationValidationBase: the currency code is always
 * required, brand and model only under the German country-specific check, and the software entry
 * only under the French one. Null values are left out of JSON.
 */
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Configuration
{
    public class CashRegister : ConfigurationValidationBase
    {
        /// <summary>
        /// GetUniqueCashRegister replaced this value.
        /// </summary>
        [Obsolete("GetUniqueCashRegister replaced this value.")]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Id { get; set; }

        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Brand { get; set; }

        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Modelname { get; set; }

        /// <summary>
        /// Defaults to "NOT USED" and, unlike the other settings here, carries no required marker
        /// for any country.
        /// </summary>
        public String SerialNumber { get; set; } = "NOT USED";

        [Required]
        public String CurrencyIsoCode { get; set; }

        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Software Software { get; set; }
    }
}
