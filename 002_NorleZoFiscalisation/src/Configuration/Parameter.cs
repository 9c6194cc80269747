/*
 * Holds one name and value pair, as used in a client's distributor, company, store and terminal
 * parameter lists.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    public class Parameter : IEquatable<Parameter>
    {
        public Parameter()
        {
        }

        public Parameter(string name, string value)
        {
            ParameterName = name;
            ParameterValue = value;
        }

        #region Properties
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ParameterName { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ParameterValue { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Both fields are compared ordinally and case-sensitively, while FiscalClient's lookups
        /// compare names upper-cased. So ("Key","x") and ("KEY","x") both satisfy a lookup for
        /// "key" but are not equal here.
        /// </summary>
        public bool Equals(Parameter other)
        {
            if (other == null)
                return false;

            if (this.ParameterName != other.ParameterName)
                return false;

            if (this.ParameterValue != other.ParameterValue)
                return false;

            return true;
        }

        #endregion Methods
    }
}
