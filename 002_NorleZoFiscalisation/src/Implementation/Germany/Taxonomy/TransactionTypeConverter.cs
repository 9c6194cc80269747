/*
 * A Newtonsoft.Json converter that maps the TransactionType enum, plain or nullable, to and from
 * fixed JSON strings. Reading and writing use the same nine spellings, so a value written by
 * WriteJson reads back as the same member. Any other string or enum value throws an exception.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using Newtonsoft.Json;
    using System;

    internal class TransactionTypeConverter : JsonConverter
	{
		public static readonly TransactionTypeConverter Singleton = new TransactionTypeConverter();

		public override bool CanConvert(Type t) => t == typeof(TransactionType) || t == typeof(TransactionType?);

		public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
		{
            // A JSON null yields null, which only the nullable TransactionType can hold.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

			var value = serializer.Deserialize<string>(reader);

			// Matching is exact and case-sensitive. The JSON text uses an uppercase "AV" prefix
			// while the enum members use "Av", so input such as "AvTraining" or "avtraining"
			// throws.
			switch (value)
			{
				case "AVBelegabbruch":
					return TransactionType.AvBelegabbruch;
				case "AVBelegstorno":
					return TransactionType.AvBelegstorno;
				case "AVBestellung":
					return TransactionType.AvBestellung;
				case "AVRechnung":
					return TransactionType.AvRechnung;
				case "AVSachbezug":
					return TransactionType.AvSachbezug;
				case "AVSonstige":
					return TransactionType.AvSonstige;
				case "AVTraining":
					return TransactionType.AvTraining;
				case "AVTransfer":
					return TransactionType.AvTransfer;
				case "Beleg":
					return TransactionType.Beleg;
			}
			throw new Exception("Cannot unmarshal type TransactionType");
		}

		public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
		{
			// A null value, which the nullable type allows, is written as a JSON null and never
			// reaches the cast below.
			if (untypedValue == null)
			{
				serializer.Serialize(writer, null);
				return;
			}
			var value = (TransactionType)untypedValue;
			switch (value)
			{
				case TransactionType.AvBelegabbruch:
					serializer.Serialize(writer, "AVBelegabbruch");
					return;
				case TransactionType.AvBelegstorno:
					serializer.Serialize(writer, "AVBelegstorno");
					return;
				case TransactionType.AvBestellung:
					serializer.Serialize(writer, "AVBestellung");
					return;
				case TransactionType.AvRechnung:
					serializer.Serialize(writer, "AVRechnung");
					return;
				case TransactionType.AvSachbezug:
					serializer.Serialize(writer, "AVSachbezug");
					return;
				case TransactionType.AvSonstige:
					serializer.Serialize(writer, "AVSonstige");
					return;
				case TransactionType.AvTraining:
					serializer.Serialize(writer, "AVTraining");
					return;
				case TransactionType.AvTransfer:
					serializer.Serialize(writer, "AVTransfer");
					return;
				case TransactionType.Beleg:
					serializer.Serialize(writer, "Beleg");
					return;
			}
			// Reached by any enum value outside the nine cases, such as an undefined integer cast
			// to TransactionType.
			throw new Exception("Cannot marshal type TransactionType");
		}
	}
}
