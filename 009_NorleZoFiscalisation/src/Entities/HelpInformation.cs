/*
 * Attribute for properties and fields that holds a help text and an optional link, both set only
 * through the constructor.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Entities
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class HelpInformation : Attribute
    {
        public HelpInformation(string helpText, string helpLink = null)
        {
            this.HelpText = helpText;
            this.HelpLink = helpLink;
        }

        public string HelpText { get; private set; }

        public string HelpLink { get; private set; }

        /// <summary>
        /// Kept out of JSON so a serialized attribute shows only its text and link; the getter
        /// keeps the base behaviour.
        /// </summary>
        [JsonIgnore]
        public override object TypeId
        {
            get
            {
                return base.TypeId;
            }
        }
    }
}
