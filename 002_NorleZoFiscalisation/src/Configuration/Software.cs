using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Informations about software
    /// </summary>
    public class Software
    {
        /// <summary>
        /// Software manufactures
        /// </summary>
        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Brand { get; set; }

        /// <summary>
        /// Software version
        /// </summary>
        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Version { get; set; }

        /// <summary>
        /// Software company
        /// </summary>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string SoftwareCompany { get; set; }
    }
}
