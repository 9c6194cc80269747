using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Represents a configuration parameter.
    /// </summary>
    public class ConfigurationParameter:IEquatable<ConfigurationParameter>
    {
        /// <summary>
        /// New configuration parameter instance.
        /// </summary>
        public ConfigurationParameter() { }
        
        /// <summary>
        /// New configuration parameter instance with the properties.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <param name="encrypted">Indicator whether its encrypted.</param>
        public ConfigurationParameter(string name, string value, bool encrypted)
        {
            ParameterName = name;
            ParameterValue = value;
            ParameterEncrypted = encrypted;
        }
        
        /// <summary>
        /// Name of the configuration parameter.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParameterName { get; set; }

        /// <summary>
        /// Value of the configuration parameter.............
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParameterValue { get; set; }

        /// <summary>
        /// Indicates if the parameter is encrypted.
        /// </summary>
        [JsonIgnore]
        public bool ParameterEncrypted { get; set; }
        
        /// <summary>
        /// ParameterEncrypted is ignored, so an encrypted and a plain parameter with equal text
        /// compare equal.
        /// </summary>
        public bool Equals(ConfigurationParameter other)
        {
            if (other == null)
            {
                return false;
            }

            if (ParameterName != other.ParameterName)
            {
                return false;
            }

            if (ParameterValue != other.ParameterValue)
            {
                return false;
            }

            return true;
        }
    }
}
