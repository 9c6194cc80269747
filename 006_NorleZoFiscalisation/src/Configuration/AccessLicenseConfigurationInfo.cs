using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Information about access licenses.
    /// </summary>
    public class AccessLicenseConfigurationInfo
    {
        #region Public

        /// <summary>
        /// Caption to show in user interface.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Parameters to be queried in the user interface and later be provided in the configuration.
        /// </summary>
        public List<ParameterInfo> Parameters { get; set; }

        /// <summary>
        /// Unique identifier for the access license type.
        /// </summary>
        public string AccessLicenseId { get; set; }

        #endregion
    }
}
