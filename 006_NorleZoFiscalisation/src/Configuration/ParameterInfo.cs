/*
 * Describes one parameter: its name, caption, description and optional validation pattern, plus
 * required, encrypted, client-encrypted and portal-hidden flags. Null text fields are omitted when
 * serialised with Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    public class ParameterInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Name { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Caption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Description { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String RegexValidation { get; set; }
        
        public Boolean Required { get; set; }
        
        public Boolean Encrypted { get; set; }
        
        public Boolean ClientEncrypted { get; set; }
        
        public Boolean PortalHidden { get; set; }
    }
}
