/*
 * Login body for key-based authentication, serialized as api_key and api_secret.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model
{
    public class ApiKeyAuthentication
    {
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }

        [JsonProperty("api_secret")]
        public string ApiSecret { get; set; }
    }
}
