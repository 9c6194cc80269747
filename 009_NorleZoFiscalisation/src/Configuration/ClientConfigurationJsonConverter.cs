/*
 * Newtonsoft converter that turns a JSON object into the country-specific configuration class
 * named by its FiscalCountry value. ReadJson loads the whole object, reads the country text,
 * parses it into the FiscalCountry enum with the project's JsonEnumConverter, creates the matching
 * empty configuration object and lets the serializer fill it from the same JSON. A null token, a
 * missing or empty country, or text that fails to parse all yield null, which means no
 * fiscalisation. An enum value that has no case throws NotImplementedException. Writing is
 * switched off, so Newtonsoft serializes these objects with its default behaviour.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Croatia;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Serbia;
using NorleZo.Fiscalisation.Implementation.Sweden;
using System;

namespace NorleZo.Fiscalisation.Configuration
{
    public class ClientConfigurationJsonConverter : JsonConverter
    {
        /// <summary>
        /// Matches the interface itself and every type that implements it, so any member declared
        /// with the interface type is read through this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(IFiscalImplementationConfiguration).IsAssignableFrom(objectType);
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // no configuration if the token is null
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Loads the complete object so it can be inspected first and then replayed into the
            // chosen class; a token that is not a JSON object throws here.
            var jObject = JObject.Load(reader);

            // JObject key lookup is case-sensitive, so the PascalCase key is tried first and the
            // camelCase key only when the first gives nothing or an empty string.
            var jFiscalCountry = jObject["FiscalCountry"]?.ToString();
            if (string.IsNullOrEmpty(jFiscalCountry))
                jFiscalCountry = jObject["fiscalCountry"]?.ToString();

            if (string.IsNullOrEmpty(jFiscalCountry))
                return null; // FiscalCountry not defined - no fiscalisation

            IFiscalImplementationConfiguration target;
            FiscalCountry fiscalCountry;

            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new Attributes.JsonEnumConverter());

                // Wraps the raw text in quotes to form a JSON string literal, so the enum is
                // parsed by the same converter used for enum strings elsewhere. Example: Germany
                // becomes "Germany" in quotes; text that itself contains a quote gives invalid
                // JSON and ends up in the catch.
                fiscalCountry = JsonConvert.DeserializeObject<FiscalCountry>($"\"{jFiscalCountry}\"", settings);
            }
            catch (Exception)
            {
                // Any parse failure, including a name the enum converter does not know, is treated
                // like a missing country instead of failing the whole configuration read.
                return null; // unable to parse FiscalCountry - no fiscalisation
            }

            // Each case only creates an empty instance of the country class; all of its values
            // come from the Populate call after the switch.
            switch (fiscalCountry)
            {
                case FiscalCountry.Germany:
                    target = new ClientConfigurationGermany();
                    break;
                case FiscalCountry.Austria:
                    target = new ClientConfigurationAustria();
                    break;
                case FiscalCountry.NoFiscalisation:
                    target = new ClientConfigurationNoFiscalisation();
                    break;
                case FiscalCountry.Bulgaria:
                    target = new ClientConfigurationBulgaria();
                    break;
                case FiscalCountry.Denmark:
                    target = new ClientConfigurationDenmark();
                    break;
                case FiscalCountry.France:
                    target = new ClientConfigurationFrance();
                    break;
                case FiscalCountry.Poland:
                    target = new ClientConfigurationPoland();
                    break;
                case FiscalCountry.Sweden:
                    target = new ClientConfigurationSweden();
                    break;
                case FiscalCountry.Romania:
                    target = new ClientConfigurationRomania();
                    break;
                case FiscalCountry.Spain:
                    target = new Implementation.Spain.ClientConfigurationSpain();
                    break;
                case FiscalCountry.Italy:
                    target = new Implementation.Italy.ClientConfigurationItaly();
                    break;
                case FiscalCountry.Serbia:
                    target = new ClientConfigurationSerbia();
                    break;
                case FiscalCountry.Lithuania:
                    target = new Implementation.Lithuania.ClientConfigurationLithuania();
                    break;
                case FiscalCountry.Hungary:
                    target = new Implementation.Hungary.ClientConfigurationHungary();
                    break;
                case FiscalCountry.Croatia:
                    target = new ClientConfigurationCroatia();
                    break;
                case FiscalCountry.Canada:
                    target = new Implementation.Canada.ClientConfigurationCanada();
                    break;
                case FiscalCountry.Slovenia:
                    target = new Implementation.Slovenia.ClientConfigurationSlovenia();
                    break;
                case FiscalCountry.Greece:
                    target = new Implementation.Greece.ClientConfigurationGreece();
                    break;
                case FiscalCountry.Norway:
                    target = new Implementation.Norway.ClientConfigurationNorway();
                    break;
                default:
                    // Reached only for a FiscalCountry member that has no case above; unlike
                    // unknown text, this throws instead of returning null.
                    throw new NotImplementedException();
            }

            // A fresh reader over the already loaded object lets the serializer fill the chosen
            // instance with its own settings and converters.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }

        public override bool CanWrite { get { return false; } }

        /// <summary>
        /// Never called by Newtonsoft, because CanWrite returns false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
