/*
 * A Newtonsoft.Json converter for strings that allows at most 30 characters, both when reading and
 * when writing, and throws on longer values.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using System;
    using Newtonsoft.Json;

    internal class MinMaxLengthCheckConverter2 : JsonConverter
    {
        public static readonly MinMaxLengthCheckConverter2 Singleton = new MinMaxLengthCheckConverter2();

        public override bool CanConvert(Type t) => t == typeof(string);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            var value = serializer.Deserialize<string>(reader);

            // There is no lower bound, so an empty string passes. A 30-character string passes and
            // a 31-character string throws.
            if (value.Length is <= 30)
            {
                return value;
            }

            throw new Exception("Cannot unmarshal type string");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            // The cast relies on CanConvert, which limits this converter to string values.
            var value = (string)untypedValue;

            if (value.Length is <= 30)
            {
                serializer.Serialize(writer, value);
                return;
            }

            throw new Exception("Cannot marshal type string");
        }
    }
}
