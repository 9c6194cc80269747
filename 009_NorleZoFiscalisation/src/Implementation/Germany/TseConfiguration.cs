using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Configuration setting required for TSE communication.
    /// </summary>
    public class TseConfiguration : ConfigurationValidationBase, IEquatable<TseConfiguration>
    {
        /// <summary>
        /// Indicates which TSE API interface must be used.
        /// </summary>
        [GermanFiscalisationRequiredAttribute]
        public TseDriver TseDriver { get; set; }

        /// <summary>
        /// Identification string for the TSE integration service.
        /// </summary>
        public string TseId { get; set; }


        /// <summary>
        /// Obsolete: Use field TseId instead
        /// </summary>
        [Obsolete]
        public Guid? TseGuid { get; set; }

        /// <summary>
        /// Obsolete: Use field TseId instead
        /// </summary>
        [Obsolete]
        public bool UseTseGuid { get; set; }

        /// <summary>
        /// Additional TSE configuration parameters.
        /// </summary>
        public virtual List<ConfigurationParameter> TseParameter { get; set; } = new List<ConfigurationParameter>();

        /// <summary>
        /// Implement the IEquatable to be able to use Equals to compare Collections
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(TseConfiguration other)
        {
            // Equality covers the driver, TseId and the parameter list. The obsolete TseGuid and
            // UseTseGuid are ignored. Two null parameter lists are equal, while a null list and an
            // empty list are not.
            if (other == null) 
                return false;
            else if (this.TseDriver != other.TseDriver)
                return false;
            else if (this.TseId != other.TseId)
                return false;
            else if (this.TseParameter != null && other.TseParameter == null)
                return false;
            else if (this.TseParameter == null && other.TseParameter != null)
                return false;
            else
            {
                // By this point both lists are null or both are not, so other.TseParameter is not
                // null inside this branch.
                if (this.TseParameter != null)
                {
                    // The count check together with Contains compares the lists as sets. The order
                    // does not matter, but duplicates can fool it. For example, [A,A,B] and
                    // [A,B,B] both have three items and each item of the first is in the second.
                    if (this.TseParameter.Count != other.TseParameter.Count)
                        return false;
                    foreach (var parameter in this.TseParameter)
                    {
                        // Contains uses the Equals of ConfigurationParameter, so how well this
                        // comparison works depends on that type.
                        if (!other.TseParameter.Contains(parameter))
                            return false;
                    }
                }

                return true;
            }
        }
    }
}
