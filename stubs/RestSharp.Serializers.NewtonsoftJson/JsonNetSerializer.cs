// Stand-in for RestSharp.Serializers.NewtonsoftJson (JsonNetSerializer, RestClientExtensions.UseNewtonsoftJson)
// of the RestSharp 106 line, which the registry here does not serve: request bodies are written and JSON
// responses read with Newtonsoft.Json and the settings the caller gives.
using Newtonsoft.Json;
using RestSharp.Serialization;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public class JsonNetSerializer : IRestSerializer
    {
        private readonly JsonSerializerSettings _settings;

        public JsonNetSerializer(JsonSerializerSettings settings)
        {
            _settings = settings;
        }

        public string ContentType { get; set; } = "application/json";

        public string[] SupportedContentTypes { get; } =
        {
            "application/json", "text/json", "text/x-json", "text/javascript", "*+json"
        };

        public DataFormat DataFormat => DataFormat.Json;

        public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, _settings);

        public string Serialize(Parameter parameter) => Serialize(parameter.Value);

        public T Deserialize<T>(IRestResponse response) =>
            string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content, _settings);
    }

    public static class RestClientExtensions
    {
        /// <summary>
        /// Makes the client write request bodies and read JSON responses with Newtonsoft.Json.
        /// </summary>
        public static IRestClient UseNewtonsoftJson(this IRestClient client, JsonSerializerSettings settings)
        {
            return client.UseSerializer(() => new JsonNetSerializer(settings));
        }
    }
}
