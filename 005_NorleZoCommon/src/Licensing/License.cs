using System.Collections.Generic;
using Newtonsoft.Json;
namespace NorleZo.Common.Licensing
{
    /// <summary>
    /// Defines a specific license.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Gets or sets the license Id.
        /// </summary>
        public string LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the license unit.
        /// </summary>
        public string LicenseUnit { get; set; }

        /// <summary>
        /// Check if If the license contains the given access license
        /// </summary>
        public bool ContainsAccessLicense(string accessLicenseId) => AccessLicenses != null && AccessLicenses.Contains(accessLicenseId);

        /// <summary>
        /// A collection of base licenses this license allows.
        /// </summary>
        public List<string> AccessLicenses { get; set; } = new List<string>();
    }

    
}
