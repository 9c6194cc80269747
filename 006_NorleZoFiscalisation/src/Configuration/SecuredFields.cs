/*
 * Abstract base serialising only opted-in members and skipping nulls; JSON properties without a
 * matching member are kept in AdditionalData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    [JsonObject(MemberSerialization =MemberSerialization.OptIn, ItemNullValueHandling = NullValueHandling.Ignore)]
    public abstract class SecuredFields
    {
        [JsonExtensionData]
        [JsonProperty(PropertyName = "AdditionalData")]
        public Dictionary<string, object> AdditionalData { get; set; }
    }
}
