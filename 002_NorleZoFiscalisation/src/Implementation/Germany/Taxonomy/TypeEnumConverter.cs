/*
 * Maps the TypeEnum enum to and from fixed JSON strings, with two mirrored switch tables in
 * ReadJson and WriteJson. Null passes through both ways, and any unlisted string or value throws a
 * plain Exception. A new member needs a case in both switches.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using Newtonsoft.Json;
using System;

internal class TypeEnumConverter : JsonConverter
{
    /// <summary>
    /// Covering TypeEnum? lets nullable properties use this converter, which is why both methods
    /// handle null first.
    /// </summary>
    public override bool CanConvert(Type t) => t == typeof(TypeEnum) || t == typeof(TypeEnum?);

    public override object ReadJson(JsonReader reader, Type t, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }
        var value = serializer.Deserialize<string>(reader);
        // Matching is ordinal and case-sensitive, so "bar" or "ECkarte" throws.
        switch (value)
        {
            case "Bar":
                return TypeEnum.Bar;
            // The JSON text "ECKarte" differs in case from the member EcKarte. The mapping is
            // explicit here, and WriteJson writes "ECKarte" back.
            case "ECKarte":
                return TypeEnum.EcKarte;
            case "ElZahlungsdienstleister":
                return TypeEnum.ElZahlungsdienstleister;
            case "GuthabenKarte":
                return TypeEnum.GuthabenKarte;
            case "Keine":
                return TypeEnum.Keine;
            case "Kreditkarte":
                return TypeEnum.Kreditkarte;
            case "Unbar":
                return TypeEnum.Unbar;
        }
        // The message omits the string that failed to match.
        throw new Exception("Cannot unmarshal type TypeEnum");
    }

    public override void WriteJson(JsonWriter writer, object? untypedValue, JsonSerializer serializer)
    {
        if (untypedValue == null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        // A boxed TypeEnum? with a value unboxes as TypeEnum, so this cast serves both accepted
        // types.
        var value = (TypeEnum)untypedValue;
        switch (value)
        {
            case TypeEnum.Bar:
                serializer.Serialize(writer, "Bar");
                return;
            // Writes "ECKarte", not the member name, keeping the round trip exact.
            case TypeEnum.EcKarte:
                serializer.Serialize(writer, "ECKarte");
                return;
            case TypeEnum.ElZahlungsdienstleister:
                serializer.Serialize(writer, "ElZahlungsdienstleister");
                return;
            case TypeEnum.GuthabenKarte:
                serializer.Serialize(writer, "GuthabenKarte");
                return;
            case TypeEnum.Keine:
                serializer.Serialize(writer, "Keine");
                return;
            case TypeEnum.Kreditkarte:
                serializer.Serialize(writer, "Kreditkarte");
                return;
            case TypeEnum.Unbar:
                serializer.Serialize(writer, "Unbar");
                return;
        }
        // Reached only for a value with no case, such as an integer cast to TypeEnum.
        throw new Exception("Cannot marshal type TypeEnum");
    }

    public static readonly TypeEnumConverter Singleton = new TypeEnumConverter();
}
