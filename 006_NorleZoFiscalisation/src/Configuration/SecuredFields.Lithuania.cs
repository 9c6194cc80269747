/*
 * Extends SecuredFields with Lithuania-specific values: a beta flag and two version lists, each
 * serialized under its own property name.
 */
#nullable disable
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    public sealed class SecuredFieldsLithuania : SecuredFields
    {
        [JsonProperty(PropertyName = "ProdWithBeta")]
        public bool ProdWithBeta { get; set; }

        /// <summary>
        /// These lists stay null when missing from the JSON; nullable checks are off.
        /// </summary>
        [JsonProperty(PropertyName = "CertifiedVersions")]
        public List<string> CertifiedVersions { get; set; }

        [JsonProperty(PropertyName = "AllowedApplicationVersions")]
        public List<string> AllowedApplicationVersions { get; set; }
    }
}
#nullable restore
