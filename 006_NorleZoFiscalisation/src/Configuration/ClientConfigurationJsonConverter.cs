/*
 * Reads a country configuration from JSON by picking the concrete class named in its FiscalCountry
 * property and then filling that instance with the same JSON. The object is buffered first so the
 * property can be read before the target type is known, then replayed into the chosen class.
 * Writing is turned off through CanWrite, so serializing these objects does not go through this
 * converter.
 */
using System;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Austria;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Canada;
using NorleZo.Fiscalisation.Implementation.Croatia;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Greece;
using NorleZo.Fiscalisation.Implementation.Hungary;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Lithuania;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Serbia;
using NorleZo.Fiscalisation.Implementation.Slovakia;
using NorleZo.Fiscalisation.Implementation.Slovenia;
using NorleZo.Fiscalisation.Implementation.Spain;
using NorleZo.Fiscalisation.Implementation.Sweden;
using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    public class ClientConfigurationJsonConverter : JsonConverter
    {

        /// <summary>
        /// Matches the interface itself and every type that implements it, so concrete
        /// configuration classes are routed through ReadJson as well.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(IFiscalImplementationConfiguration).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes null without reading an object.
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Loading the whole object consumes the reader; that is why the later Populate call
            // needs a new reader created from this JObject.
            JObject jObject = JObject.Load(reader);
            string fiscalCountryString = jObject["FiscalCountry"]?.ToString();
            if (string.IsNullOrEmpty(fiscalCountryString))
            {
                // The JObject indexer is case-sensitive, so the camel-case spelling is checked
                // only when the Pascal-case one is absent or empty.
                fiscalCountryString = jObject["fiscalCountry"]?.ToString();
            }

            // A missing or empty country yields null, not an exception, so that configuration is
            // silently dropped.
            if (string.IsNullOrEmpty(fiscalCountryString))
            {
                return null;
            }

            IFiscalImplementationConfiguration implementationResult;

            FiscalCountry fiscalCountry;
            try
            {
                JsonSerializerSettings enumSerializationSettings = new JsonSerializerSettings();
                // Quoting the text turns it into a JSON string literal, so Json.NET's own enum
                // parsing applies, e.g. Germany becomes "Germany" and maps to
                // FiscalCountry.Germany.
                fiscalCountry = JsonConvert.DeserializeObject<FiscalCountry>('"' + fiscalCountryString + '"', enumSerializationSettings);
            }
            catch (Exception)
            {
                // Text that is not a FiscalCountry value returns null instead of failing the whole
                // deserialization.
                return null;
            }

            // Each listed country maps to one concrete class; an enum value with no case here
            // reaches the default branch and throws.
            switch (fiscalCountry)
            {
                case FiscalCountry.Germany:
                    implementationResult = new ClientConfigurationGermany();
                    break;
                case FiscalCountry.Austria:
                    implementationResult = new ClientConfigurationAustria();
                    break;
                case FiscalCountry.NoFiscalisation:
                    implementationResult = new ClientConfigurationNoFiscalisation();
                    break;
                case FiscalCountry.Bulgaria:
                    implementationResult = new ClientConfigurationBulgaria();
                    break;
                case FiscalCountry.Denmark:
                    implementationResult = new ClientConfigurationDenmark();
                    break;
                case FiscalCountry.France:
                    implementationResult = new ClientConfigurationFrance();
                    break;
                case FiscalCountry.Poland:
                    implementationResult = new ClientConfigurationPoland();
                    break;
                case FiscalCountry.Sweden:
                    implementationResult = new ClientConfigurationSweden();
                    break;
                case FiscalCountry.Romania:
                    implementationResult = new ClientConfigurationRomania();
                    break;
                case FiscalCountry.Spain:
                    implementationResult = new ClientConfigurationSpain();
                    break;
                case FiscalCountry.Italy:
                    implementationResult = new ClientConfigurationItaly();
                    break;
                case FiscalCountry.Serbia:
                    implementationResult = new ClientConfigurationSerbia();
                    break;
                case FiscalCountry.Lithuania:
                    implementationResult = new ClientConfigurationLithuania();
                    break;
                case FiscalCountry.Hungary:
                    implementationResult = new ClientConfigurationHungary();
                    break;
                case FiscalCountry.Croatia:
                    implementationResult = new ClientConfigurationCroatia();
                    break;
                case FiscalCountry.Canada:
                    implementationResult = new ClientConfigurationCanada();
                    break;
                case FiscalCountry.Slovenia:
                    implementationResult = new ClientConfigurationSlovenia();
                    break;
                case FiscalCountry.Greece:
                    implementationResult = new ClientConfigurationGreece();
                    break;
                case FiscalCountry.Slovakia:
                    implementationResult = new ClientConfigurationSlovakia();
                    break;
                case FiscalCountry.Portugal:
                    implementationResult = new ClientConfigurationPortugal();
                    break;
                case FiscalCountry.Norway:
                    implementationResult = new ClientConfigurationNorway();
                    break;
                default:
                    throw new NotSupportedException($"Fiscal country '{fiscalCountry}' is not supported.");
            }
            
            // Populate runs with the outer serializer, so its settings and converters also apply
            // to the nested members of the new instance.
            serializer.Populate(jObject.CreateReader(), implementationResult);

            return implementationResult;
        }
        
        /// <summary>
        /// Returning false keeps Json.NET from calling WriteJson during serialization.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Reached only if WriteJson is called directly.
            throw new NotSupportedException("Writing is not supported by this converter.");
        }
    }
}
