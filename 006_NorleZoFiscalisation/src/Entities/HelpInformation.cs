using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Entities
{
    /// <summary>
    /// TypeId is required in this attribute to allow duplicates on the same element
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class HelpInformation : Attribute
    {
        public HelpInformation(string helpText, string helpLink = null)
        {
            HelpText = helpText;
            HelpLink = helpLink;
        }

        /// <summary>
        /// Description displayed for configuration property
        /// </summary>
        public string HelpText { get; private set; }

        /// <summary>
        /// 'href' returned for button 'help' in the frontend
        /// </summary>
        public string HelpLink { get; private set; }

        /// <summary>
        /// Keeps the inherited TypeId out of JSON output when the attribute is serialised.
        /// </summary>
        [JsonIgnore]
        public override object TypeId => base.TypeId;
    }
}
