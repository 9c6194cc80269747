/*
 * Holds a named string setting. When serialized to JSON, a null name or value is left out, and two
 * settings are equal when both strings match.
 */
using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Represents a key/value configuration parameter.
    /// </summary>
    public class ConfigurationParameter : IEquatable<ConfigurationParameter>
    {
        public ConfigurationParameter()
        {

        }

        public ConfigurationParameter(string name, string value)
        {
            this.ParameterName = name;
            this.ParameterValue = value;
        }

        /// <summary>
        /// Parameter name/key
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParameterName { get; set; }

        /// <summary>
        /// Parameter value
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParameterValue { get; set; }


        /// <summary>
        /// Compares name and value with case-sensitive ordinal string equality, and two parameters
        /// with both fields null are equal. Object.Equals and GetHashCode are not overridden, so
        /// hashed collections and non-generic comparisons still use reference identity.
        /// </summary>
        public bool Equals(ConfigurationParameter other)
        {
            if (other == null)
                return false;

            if (this.ParameterName != other.ParameterName)
                return false;

            if (this.ParameterValue != other.ParameterValue)
                return false;

            return true;
        }
    }
}
