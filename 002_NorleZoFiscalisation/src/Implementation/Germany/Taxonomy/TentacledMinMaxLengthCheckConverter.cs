/*
 * Passes strings through JSON read and write only when their length is between 1 and 62 inclusive,
 * and throws a plain Exception otherwise. The static Singleton supplies a shared instance.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using Newtonsoft.Json;
using System;

internal class TentacledMinMaxLengthCheckConverter : JsonConverter
{
    public override bool CanConvert(Type t) => t == typeof(string);

    public override object ReadJson(JsonReader reader, Type t, object? existingValue, JsonSerializer serializer)
    {
        var value = serializer.Deserialize<string>(reader);
        // Length counts UTF-16 code units. For example, 62 characters pass, while "" (0) or 63
        // characters throw.
        if (value.Length >= 1 && value.Length <= 62)
        {
            return value;
        }
        throw new Exception("Cannot unmarshal type string");
    }

    public override void WriteJson(JsonWriter writer, object? untypedValue, JsonSerializer serializer)
    {
        var value = (string)untypedValue;
        if (value.Length >= 1 && value.Length <= 62)
        {
            serializer.Serialize(writer, value);
            return;
        }
        throw new Exception("Cannot marshal type string");
    }

    public static readonly TentacledMinMaxLengthCheckConverter Singleton = new TentacledMinMaxLengthCheckConverter();
}
