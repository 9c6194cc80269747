using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;


namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// CurrencyIsoCode carries [Required], which is not tied to any country, unlike the German and
    /// French markers. Because of NullValueHandling.Include, unset marked fields are written as
    /// explicit nulls. SerialNumber still serializes its "NOT USED" default.
    /// </summary>
    public class CashRegister : ConfigurationValidationBase
    {
        /// <summary>
        /// Unique cash register Id
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Id { get; set; }
        /// <summary>
        /// Cash register brand
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Brand { get; set; }
        /// <summary>
        /// Cash register modelname
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Modelname { get; set; }
        /// <summary>
        /// Serial number / device id
        /// </summary>
        [Obsolete("This field will be automatically taken from store number/terminal number and is no longer in usage.")]
        public string SerialNumber { get; set; } = "NOT USED";
        /// <summary>
        /// Currency ISO Code
        /// </summary>
        [Required]
        public string CurrencyIsoCode { get; set; }
        /// <summary>
        /// Software informations
        /// </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public Software Software { get; set; }
    }
}
