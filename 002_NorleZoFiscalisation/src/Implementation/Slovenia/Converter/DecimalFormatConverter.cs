/*
 * Writes decimal properties that opt in through a JsonConverter attribute as JSON numbers with
 * exactly two fraction digits. CanRead is false, so reading those values falls back to
 * Newtonsoft's default handling.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Converter
{
    public class DecimalFormatConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(decimal);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The 0.00 custom format pads and rounds, so 12.5 becomes 12.50. Invariant culture
            // keeps a point as the separator whatever the thread culture is.
            FormattableString formattableString = $"{value:0.00}";
            // A raw write emits the text unquoted, so it stays a JSON number.
            writer.WriteRawValue(formattableString.ToString(CultureInfo.InvariantCulture));
        }

        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
