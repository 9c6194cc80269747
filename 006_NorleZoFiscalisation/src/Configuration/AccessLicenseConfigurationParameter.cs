namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// An configuration tied to an access license
    /// </summary>
    public class AccessLicenseConfigurationParameter : ConfigurationParameter
    {
        /// <summary>
        /// The license ID of the configuration parameter
        /// </summary>
        public string AccessLicenseId { get; set; }

        /// <summary>
        /// Equality also needs a matching AccessLicenseId, so a plain ConfigurationParameter is
        /// never equal to one of these.
        /// </summary>
        public override bool Equals(object other)
        {
            var otherConfigurationParameter = other as AccessLicenseConfigurationParameter;

            if (otherConfigurationParameter == null)
            {
                return false;
            }

            return
                otherConfigurationParameter.AccessLicenseId == AccessLicenseId
                && otherConfigurationParameter.ParameterValue == ParameterValue
                && otherConfigurationParameter.ParameterName == ParameterName;
        }
    }
}
