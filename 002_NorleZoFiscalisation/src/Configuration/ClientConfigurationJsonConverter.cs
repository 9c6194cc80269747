/*
 * Reads polymorphic client configurations from JSON. It reads the object's FiscalCountry field,
 * builds that country's ClientConfiguration, and then lets the serializer fill it from the same
 * JSON. It only reads; writing falls back to Json.NET's default serialization of the concrete
 * object. Objects with no readable country come back as null, while an enum value that has no case
 * here raises NotSupportedException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Lithuania;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Serbia;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.Fiscalisation.Implementation.Sweden;
using System;
using NorleZo.Fiscalisation.Implementation.Hungary;

namespace NorleZo.Fiscalisation.Configuration
{
    public class ClientConfigurationJsonConverter : JsonConverter
    {
        /// <summary>
        /// Matches the interface and any type assignable to it, which fits the
        /// IFiscalImplementationConfiguration property the converter is attached to.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(IFiscalImplementationConfiguration).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            // The whole object is buffered so the country can be read before the target type is
            // chosen, and the same tokens can be read again by Populate.
            var jo = JObject.Load(reader);

            // Both the Pascal-case and camel-case names are tried; for example,
            // {"fiscalCountry":"Germany"} is found by the second lookup.
            string FiscalCountryJson = jo["FiscalCountry"]?.ToString();
            if (string.IsNullOrEmpty(FiscalCountryJson))
                FiscalCountryJson = jo["fiscalCountry"]?.ToString();

            // With no country no type can be chosen, so the configuration becomes null instead of
            // failing the whole client.
            if (string.IsNullOrEmpty(FiscalCountryJson))
                return null;

            FiscalCountry fiscalCountry;
            try
            {
                JsonSerializerSettings s = new JsonSerializerSettings();
                // Quoting the text turns it into a JSON string, so Json.NET's own enum parsing is
                // reused; any parse failure becomes null below.
                fiscalCountry = JsonConvert.DeserializeObject<FiscalCountry>("\"" + FiscalCountryJson + "\"", s);
            }
            catch (Exception)
            {
                return null;

            }

            // Each case pairs an enum value with that namespace's ClientConfiguration. A new
            // country needs a case here, or reading its clients throws.
            IFiscalImplementationConfiguration target;
            //dynamically create the object based on the existing file content.
            switch (fiscalCountry)
            {
                case FiscalCountry.Germany:
                    target = new Implementation.Germany.ClientConfiguration();
                    break;
                case FiscalCountry.Austria:
                    target = new Implementation.Austria.ClientConfiguration();
                    break;
                case FiscalCountry.NoFiscalisation:
                    target = new Implementation.NoFiscalisation.ClientConfiguration();
                    break;
                case FiscalCountry.Bulgaria:
                    target = new Implementation.Bulgaria.ClientConfiguration();
                    break;
                case FiscalCountry.Denmark:
                    target = new Implementation.Denmark.ClientConfiguration();
                    break;
                case FiscalCountry.France:
                    target = new Implementation.France.ClientConfiguration();
                    break;
                case FiscalCountry.Poland:
                    target = new Implementation.Poland.ClientConfiguration();
                    break;
                case FiscalCountry.Sweden:
                    target = new Implementation.Sweden.ClientConfiguration();
                    break;
                case FiscalCountry.Romania:
                    target = new Implementation.Romania.ClientConfiguration();
                    break;
                case FiscalCountry.Spain:
                    target = new Implementation.Spain.ClientConfiguration();
                    break;
                case FiscalCountry.Italy:
                    target = new Implementation.Italy.ClientConfiguration();
                    break;
                case FiscalCountry.Serbia:
                    target = new Implementation.Serbia.ClientConfiguration();
                    break;
                case FiscalCountry.Lithuania:
                    target = new Implementation.Lithuania.ClientConfiguration();
                    break;
                case FiscalCountry.Hungary:
                    target = new Implementation.Hungary.ClientConfiguration();
                    break;
                default:
                    throw new System.NotSupportedException();

            }
            // A fresh reader over the buffered object fills the target's properties using the
            // caller's serializer and its settings.
            serializer.Populate(jo.CreateReader(), target);
            return target;
        }

        /// <summary>
        /// With CanWrite false, Json.NET never calls WriteJson and serializes the runtime type
        /// itself.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }
    }
}
