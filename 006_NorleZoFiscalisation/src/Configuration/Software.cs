/*
 * Describes the point-of-sale software by brand, version and company, with attributes marking
 * which country modules require each field.
 */
#nullable disable
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Denmark;

namespace NorleZo.Fiscalisation.Configuration
{
    public class Software
    {
        /// <summary>
        /// Marked required by the German, Danish and French modules; a null value is left out of
        /// the JSON.
        /// </summary>
        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Brand { get; set; }

        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }

        /// <summary>
        /// Only the Danish module marks the company as required.
        /// </summary>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SoftwareCompany { get; set; }
    }
}
#nullable restore
