/*
 * Writes an enum of type TEnum as its plain integer value with Newtonsoft.Json, and reads integers
 * back into TEnum.
 */
using Newtonsoft.Json;

namespace NorleZo.Common.Converter
{
	public class IntEnumJsonConverter<TEnum> : JsonConverter
	where TEnum : struct, Enum
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(TEnum);
		}

		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			// A JSON null gives the enum's zero value, not null.
			if (reader.TokenType == JsonToken.Null)
				return default(TEnum);

			var value = Convert.ToInt32(reader.Value!);
			return (TEnum)Enum.ToObject(typeof(TEnum), value);
		}

		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			writer.WriteValue(Convert.ToInt32(value!));
		}
	}
}
