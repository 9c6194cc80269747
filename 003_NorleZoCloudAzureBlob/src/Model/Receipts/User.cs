using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NorleZo.Cloud.AzureBlob.Model.Receipts
{
    /// <summary>
    /// Represents a user for digital receipts.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class User
    {
        /// <summary>
        /// Serialized in camel case as "id" and "caption".
        /// </summary>
        public string Id { get; set; }
        public string Caption { get; set; }
    }
}
