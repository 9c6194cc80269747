/*
 * Reads and writes the JSON wrapper around a cash point closing; the attribute on Coordinate
 * routes FromJson and all Newtonsoft serialization of it through CoordinateConverter. On reading,
 * an object holding the cash_point_closing key is unwrapped as is, while any other object is taken
 * as a bare closing. For that bare form only, a company or location address whose country code
 * text does not parse back to a CountryCode is set to Deu. Writing always nests the closing under
 * the key from the JsonProperty attribute, so both input forms come out wrapped.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    /// <summary>
    /// Coordinate structure directly related to the cash point closing, which is the container
    /// wrapping the cash point closing.
    /// </summary>
    [JsonConverter(typeof(CoordinateConverter))]
    public class Coordinate
    {
        /// <summary>
        /// The central data structure.
        /// </summary>
        [JsonProperty("cash_point_closing")]
        public CashPointClosing CashPointClosing { get; set; }

        public static Coordinate FromJson(string json) => JsonConvert.DeserializeObject<Coordinate>(json, Converter.Settings);
    }

    /// <summary>
    /// Coordinate representation <br />
    /// Reads either a coordinate structure wrapping the cash point closing or a bare cash point
    /// closing, and always writes the cash point closing embedded into the coordinate structure.
    /// </summary>
    internal class CoordinateConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(Coordinate);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null Coordinate rather than an empty one.
            if (reader.TokenType == JsonToken.Null) return null;
            var obj = JObject.Load(reader);
            // An empty object {} gives a Coordinate whose CashPointClosing is null, matching what
            // WriteJson emits for such a Coordinate.
            if (!obj.HasValues) { return new Coordinate(); }
            // In the wrapped form the country codes are left as read; no Deu fallback is applied.
            if (obj.ContainsKey(CoordinateCashpointClosingPropertyName))
            {                
                var childToken = obj.GetValue(CoordinateCashpointClosingPropertyName);

                return new Coordinate
                {
                    CashPointClosing = childToken?.ToObject<CashPointClosing>(CoordinateSerializer),
                };
            }

            // The bare form uses the caller's serializer, not CoordinateSerializer built from
            // Converter.Settings.
            var model = obj.ToObject<CashPointClosing>(serializer);
            if(model?.Head?.Company?.Address != null)
            {
                // GetCountryCode returns null for empty or unparseable text, so for example a code
                // that fails to parse is replaced by Deu, while a valid one is kept.
                var countryCode = ValidationHelper.GetCountryCode(model.Head.Company.Address.CountryCode.ToString());
                if (countryCode == null)
                {
                    model.Head.Company.Address.CountryCode = CountryCode.Deu;
                }
            }

            // Location is checked for null here, like the address check above.
            if (model?.Head?.Company?.Location?.Address != null)
            {
                var countryCode = ValidationHelper.GetCountryCode(model.Head.Company.Location.Address.CountryCode.ToString());
                if (countryCode == null)
                {
                    model.Head.Company.Location.Address.CountryCode = CountryCode.Deu;
                }
            }

            return new Coordinate
            {
                CashPointClosing = model,
            };
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null); return;
            }

            var obj = new JObject();
            var coordinateStruct = untypedValue.GetType();
            foreach (var prop in coordinateStruct.GetProperties())
            {
                if (prop.CanRead)
                {
                    var propVal = prop.GetValue(untypedValue, null);
                    if (propVal != null)
                    {
                        // Coordinate has one readable property, so at most one key is written,
                        // always named by CoordinateCashpointClosingPropertyName.
                        obj.Add(CoordinateCashpointClosingPropertyName, JToken.FromObject(propVal, CoordinateSerializer));
                    }
                }
            }
            // With a null CashPointClosing nothing is added and {} is written.
            obj.WriteTo(writer);
        }

        private static string GetCoordinateCashpointClosingPropertyName()
        {
            var matchingProperty = typeof(Coordinate).GetProperty("CashPointClosing");
            var jsonAttr = matchingProperty.GetCustomAttribute<JsonPropertyAttribute>(false);
            // With the attribute shown this yields "cash_point_closing"; the fallback applies only
            // if the attribute is absent.
            return jsonAttr?.PropertyName ??
                "CashPointClosing";
        }

        /// <summary>
        /// Created once per converter instance and reused for the wrapped read and for every write.
        /// </summary>
        private JsonSerializer CoordinateSerializer { get; } = JsonSerializer.Create(Converter.Settings);
        private string CoordinateCashpointClosingPropertyName { get; } = GetCoordinateCashpointClosingPropertyName();
    }
}
