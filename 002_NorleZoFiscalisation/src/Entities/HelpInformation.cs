/*
 * Attribute for properties and fields that carries help text and an optional link; TypeId is
 * excluded from JSON, so serialising it outputs only HelpText and HelpLink.
 */
using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Entities
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class HelpInformation : Attribute
    {
        public HelpInformation (string helpText, string helpLink = null)
        {
            HelpText = helpText;
            HelpLink = helpLink;
        }

        public string HelpText { get; private set; }

        public string HelpLink { get; private set; }

        [JsonIgnore]
        public override object TypeId => base.TypeId;    
    }
}
