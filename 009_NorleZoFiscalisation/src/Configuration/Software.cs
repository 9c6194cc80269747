using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Represents the fiscal software product.
    /// </summary>
    public class Software
    {
        /// <summary>
        /// The software brand (SCO.Software).
        /// </summary>
        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Brand { get; set; }

        /// <summary>
        /// The SCO software version (SCOSoftware.Versionnumber).
        /// </summary>
        [GermanFiscalisationRequired]
        [DenmarkFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }

        /// <summary>
        /// Name of software developing company
        /// </summary>
        [DenmarkFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SoftwareCompany { get; set; }
    }
}
