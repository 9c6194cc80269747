using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Cloud;

namespace NorleZo.Fiscalisation.Entities
{
    /// <summary>
    /// Writes a value together with its type ({"ValueType": ..., "Value": ...}) so that a buffered
    /// cloud function call is read back with the same parameter types. A <see cref="ValueEntity"/>
    /// is written with its own type and value.
    /// </summary>
    public class ValueEntityConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var entity = value as ValueEntity ?? new ValueEntity(value?.GetType() ?? typeof(object), value);

            writer.WriteStartObject();
            writer.WritePropertyName(nameof(ValueEntity.ValueType));
            writer.WriteValue(entity.ValueType?.AssemblyQualifiedName);
            writer.WritePropertyName(nameof(ValueEntity.Value));
            serializer.Serialize(writer, entity.Value);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jsonObject = JObject.Load(reader);
            var typeName = (string)jsonObject[nameof(ValueEntity.ValueType)];
            var valueType = string.IsNullOrEmpty(typeName) ? typeof(object) : Type.GetType(typeName, true);
            var valueToken = jsonObject[nameof(ValueEntity.Value)];
            var value = valueToken == null || valueToken.Type == JTokenType.Null ? null : valueToken.ToObject(valueType, serializer);

            return objectType == typeof(ValueEntity) ? new ValueEntity { ValueType = valueType, Value = value } : value;
        }
    }
}
