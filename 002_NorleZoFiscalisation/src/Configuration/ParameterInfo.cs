using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Information about one parameter.
    /// </summary>
    public class ParameterInfo
    {
        /// <summary>
        /// special name for frontend application needed for dynamic displaying
        /// parameters of settings window
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Name { get; set; }

        /// <summary>
        /// Special caption for frontend applications for dynamic displaying
        /// Parameters in settings window
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Caption { get; set; }

        /// <summary>
        /// Special description for frontend applications for dynamic displaying
        /// Parameters in settings window.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Description { get; set; }

        /// <summary>
        /// If values matches according to the given regular expression, the 
        /// yield true. Useful for frontends and input fields validation.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string RegexValidation { get; set; }

        /// <summary>
        /// Flag indicates this parameter as required.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Flags the parameter as encrypted.
        /// </summary>
        public bool Encrypted { get; set; }

        /// <summary>
        /// Flags the parameter as possible to be encrypted by the 
        /// client and not by fiscalCore. If this is encrypted by the
        /// client also Encrypted should be true to tell the fiscalCore
        /// this parameter needs to be decrypted.
        /// </summary>
        public bool ClientEncrypted { get; set; }

        /// <summary>
        /// Flags the parameter as hidden for portal externals.
        /// </summary>
        public bool PortalHidden { get; set; }
    }
}
