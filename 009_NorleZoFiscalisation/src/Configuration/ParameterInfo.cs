using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Describes one configuration parameter: its name, display texts, validation pattern and
    /// handling flags.
    /// </summary>
    public class ParameterInfo
    {

        /// <summary>
        /// The string fields are left out of JSON when null. The bool flags below are always
        /// written.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RegexValidation { get; set; }

        /// <summary>
        /// configuration parameter is required and must exist, e.g. Locale = de-DE
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Configuration parameter value needs to be encrypted by implementation.
        /// </summary>
        public bool Encrypted { get; set; }

        /// <summary>
        /// Configuration parameter value needs to be encrypted by the given client (NorleZo.Fiscalisation.Configuration.FiscalClient.UniqueClientId).
        /// </summary>
        public bool ClientEncrypted { get; set; }

        /// <summary>
        /// Configuration parameter should not be shown on GUI.
        /// </summary>
        public bool PortalHidden { get; set; }

        public ParameterInfo()
        {

        }

    }

}
