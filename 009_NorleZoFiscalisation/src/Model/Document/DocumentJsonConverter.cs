/*
 * Buffers each JSON object of a document position and reads its Type property, matched
 * case-insensitively. It then creates the matching DocumentPositionBase subclass and fills that
 * instance with the calling serializer. Without a Type, the requested class itself is created,
 * which works only when that class is concrete. Writing is switched off, so Json.NET serializes
 * positions by itself and WriteJson is never called.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Reads a document position as the concrete class its "Type" names (a number, the name or the
    /// "[n] = Name" form); writing uses the default serialization.
    /// </summary>
    public class DocumentJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(DocumentPositionBase).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Loading the whole object first lets Type be read wherever it stands among the
            // properties.
            var jObject = JObject.Load(reader);
            var jType = jObject.GetValue("Type", StringComparison.OrdinalIgnoreCase);

            DocumentPositionBase target;
            if (jType == null || jType.Type == JTokenType.Null)
            {
                // An abstract requested type cannot be instantiated, so a position without a Type
                // is rejected here.
                if (objectType.IsAbstract)
                    throw new JsonSerializationException("Document position without Type.");
                target = (DocumentPositionBase)Activator.CreateInstance(objectType);
            }
            else
            {
                // The Type token is read with a separate serializer that holds only a
                // StringEnumConverter. This lets it be an enum name or a number, whatever the
                // outer serializer's settings are.
                var typeSerializer = new JsonSerializer();
                typeSerializer.Converters.Add(new StringEnumConverter());
                switch (jType.ToObject<DocumentPositionType>(typeSerializer))
                {
                    case DocumentPositionType.Item:
                        target = new DocumentPositionItem();
                        break;
                    case DocumentPositionType.SubItem:
                        target = new DocumentPositionSubItem();
                        break;
                    case DocumentPositionType.Text:
                        target = new DocumentPositionText();
                        break;
                    case DocumentPositionType.Booking:
                        target = new DocumentPositionBooking();
                        break;
                    case DocumentPositionType.SubTotal:
                        target = new DocumentPositionSubTotal();
                        break;
                    case DocumentPositionType.Total:
                        target = new DocumentPositionTotal();
                        break;
                    // A number that names no enum member, such as Type 99, also ends here.
                    default:
                        throw new JsonSerializationException($"Unknown document position type '{jType}'.");
                }
            }

            using (var objectReader = jObject.CreateReader())
            {
                // The outer serializer fills the members, so its settings and converters still
                // apply to nested values.
                serializer.Populate(objectReader, target);
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
