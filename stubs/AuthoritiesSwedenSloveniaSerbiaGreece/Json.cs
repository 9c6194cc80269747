// Helpers of the stand-in: case-insensitive reading of the JSON the modules send (they write PascalCase or camelCase).
using System.Globalization;
using System.Text.Json.Nodes;

namespace AuthoritiesSwedenSloveniaSerbiaGreece
{
    internal static class Json
    {
        internal static JsonNode Get(this JsonNode node, string name)
        {
            if (node is not JsonObject obj) return null;
            foreach (var pair in obj)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)) return pair.Value;
            }

            return null;
        }

        internal static string Str(this JsonNode node, string name)
        {
            var value = node.Get(name);
            return value == null ? null : value is JsonValue v && v.TryGetValue<string>(out var s) ? s : value.ToJsonString();
        }

        internal static decimal Dec(this JsonNode node, string name)
        {
            var text = node.Str(name);
            return string.IsNullOrEmpty(text) ? 0m : decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal static long Long(this JsonNode node, string name) => (long)node.Dec(name);

        internal static bool Bool(this JsonNode node, string name) => string.Equals(node.Str(name), "true", StringComparison.OrdinalIgnoreCase);

        internal static IEnumerable<JsonNode> Arr(this JsonNode node, string name) => node.Get(name) as JsonArray ?? new JsonArray();

        internal static string Hex(byte[] bytes) => Convert.ToHexString(bytes);

        internal static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
