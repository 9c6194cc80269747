/*
 * A Newtonsoft.Json converter for strings that reads or writes only values 1 to 200 characters
 * long and throws an exception for any other length.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using System;
    using Newtonsoft.Json;

    internal class MinMaxLengthCheckConverter1 : JsonConverter
    {
        /// <summary>
        /// A shared instance; the converter holds no state.
        /// </summary>
        public static readonly MinMaxLengthCheckConverter1 Singleton = new MinMaxLengthCheckConverter1();

        public override bool CanConvert(Type t) => t == typeof(string);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            var value = serializer.Deserialize<string>(reader);

            // Reading and writing use the same bounds. An empty string or a 201-character string
            // throws, while a 200-character string passes unchanged.
            if (value.Length is >= 1 and <= 200)
            {
                return value;
            }

            throw new Exception("Cannot unmarshal type string");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            var value = (string)untypedValue;

            if (value.Length is >= 1 and <= 200)
            {
                serializer.Serialize(writer, value);
                return;
            }

            throw new Exception("Cannot marshal type string");
        }
    }
}
