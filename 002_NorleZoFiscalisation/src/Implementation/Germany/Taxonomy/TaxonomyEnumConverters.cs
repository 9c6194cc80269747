/*
 * Provides the shared Json.NET settings used to serialize the taxonomy model, together with the
 * converters it registers. Most enums go through TaxonomyEnumConverter, which maps each value to
 * one exact taxonomy string through a dictionary and throws on any string or value outside that
 * map. BusinessCaseLine is read and written as its inner business case object, with no wrapper.
 * Every converter is registered once through a static Singleton instance, and TaxonomyCloudStore
 * relies on these settings for every JSON file it writes.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Serializer settings of the taxonomy model: enums as their taxonomy strings, dates as ISO 8601.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// Only one settings instance exists, and its converter objects are shared, so none of them
        /// may hold per-call state.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                BusinessCaseLineConverter.Singleton,
                BusinessCaseTypeConverter.Singleton,
                BuyerTypeConverter.Singleton,
                CountryCodeConverter.Singleton,
                CurrencyConverter.Singleton,
                LogTimeFormatConverter.Singleton,
                ProcessDataEncodingConverter.Singleton,
                ReferenceTypeConverter.Singleton,
                SignatureAlgorithmConverter.Singleton,
                TransactionTypeConverter.Singleton,
                TypeEnumConverter.Singleton,
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }

    /// <summary>
    /// Maps an enum (or its nullable) to and from the exact, case-sensitive strings of the taxonomy.
    /// </summary>
    internal abstract class TaxonomyEnumConverter<T> : JsonConverter where T : struct, Enum
    {
        /// <summary>
        /// Keys use the default ordinal comparer, so "umsatz" does not match "Umsatz" when reading.
        /// </summary>
        private readonly Dictionary<string, T> _values;

        protected TaxonomyEnumConverter(Dictionary<string, T> values)
        {
            _values = values;
        }

        /// <summary>
        /// The nullable type is accepted too, so optional enum properties use the same map.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(T) || t == typeof(T?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null is returned as null before any lookup takes place.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            // An unknown or differently cased string throws rather than falling back to a default
            // value.
            if (value != null && _values.TryGetValue(value, out var result))
            {
                return result;
            }
            throw new Exception("Cannot unmarshal type " + typeof(T).Name);
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (T)untypedValue;
            // Writing searches the map by value and emits the first key found; an enum value with
            // no key reaches the throw below. For example, BusinessCaseType.TrinkgeldAg is written
            // as "TrinkgeldAG" and read back to the same value.
            foreach (var pair in _values.Where(p => p.Value.Equals(value)))
            {
                serializer.Serialize(writer, pair.Key);
                return;
            }
            throw new Exception("Cannot marshal type " + typeof(T).Name);
        }
    }

    internal class BusinessCaseTypeConverter : TaxonomyEnumConverter<BusinessCaseType>
    {
        public static readonly BusinessCaseTypeConverter Singleton = new BusinessCaseTypeConverter();

        /// <summary>
        /// This map holds 25 business case strings. The C# member names differ in casing for the
        /// two tip cases, "TrinkgeldAG" and "TrinkgeldAN", so the map, not the enum name, decides
        /// the JSON text.
        /// </summary>
        public BusinessCaseTypeConverter() : base(new Dictionary<string, BusinessCaseType>
        {
            { "Anfangsbestand", BusinessCaseType.Anfangsbestand },
            { "Umsatz", BusinessCaseType.Umsatz },
            { "Pfand", BusinessCaseType.Pfand },
            { "PfandRueckzahlung", BusinessCaseType.PfandRueckzahlung },
            { "MehrzweckgutscheinKauf", BusinessCaseType.MehrzweckgutscheinKauf },
            { "MehrzweckgutscheinEinloesung", BusinessCaseType.MehrzweckgutscheinEinloesung },
            { "EinzweckgutscheinKauf", BusinessCaseType.EinzweckgutscheinKauf },
            { "EinzweckgutscheinEinloesung", BusinessCaseType.EinzweckgutscheinEinloesung },
            { "Forderungsentstehung", BusinessCaseType.Forderungsentstehung },
            { "Forderungsaufloesung", BusinessCaseType.Forderungsaufloesung },
            { "Anzahlungseinstellung", BusinessCaseType.Anzahlungseinstellung },
            { "Anzahlungsaufloesung", BusinessCaseType.Anzahlungsaufloesung },
            { "Privateinlage", BusinessCaseType.Privateinlage },
            { "Privatentnahme", BusinessCaseType.Privatentnahme },
            { "Geldtransit", BusinessCaseType.Geldtransit },
            { "DifferenzSollIst", BusinessCaseType.DifferenzSollIst },
            { "TrinkgeldAG", BusinessCaseType.TrinkgeldAg },
            { "TrinkgeldAN", BusinessCaseType.TrinkgeldAn },
            { "Auszahlung", BusinessCaseType.Auszahlung },
            { "Einzahlung", BusinessCaseType.Einzahlung },
            { "Rabatt", BusinessCaseType.Rabatt },
            { "Aufschlag", BusinessCaseType.Aufschlag },
            { "Lohnzahlung", BusinessCaseType.Lohnzahlung },
            { "ZuschussEcht", BusinessCaseType.ZuschussEcht },
            { "ZuschussUnecht", BusinessCaseType.ZuschussUnecht }
        })
        {
        }
    }

    internal class BuyerTypeConverter : TaxonomyEnumConverter<BuyerType>
    {
        public static readonly BuyerTypeConverter Singleton = new BuyerTypeConverter();

        public BuyerTypeConverter() : base(new Dictionary<string, BuyerType>
        {
            { "Kunde", BuyerType.Kunde },
            { "Mitarbeiter", BuyerType.Mitarbeiter }
        })
        {
        }
    }

    internal class LogTimeFormatConverter : TaxonomyEnumConverter<LogTimeFormat>
    {
        public static readonly LogTimeFormatConverter Singleton = new LogTimeFormatConverter();

        /// <summary>
        /// These strings begin with a lower-case letter, e.g. "unixTime", while the enum members
        /// begin with upper case.
        /// </summary>
        public LogTimeFormatConverter() : base(new Dictionary<string, LogTimeFormat>
        {
            { "unixTime", LogTimeFormat.UnixTime },
            { "utcTime", LogTimeFormat.UtcTime },
            { "utcTimeWithSeconds", LogTimeFormat.UtcTimeWithSeconds },
            { "generalizedTime", LogTimeFormat.GeneralizedTime },
            { "generalizedTimeWithMilliseconds", LogTimeFormat.GeneralizedTimeWithMilliseconds }
        })
        {
        }
    }

    internal class ProcessDataEncodingConverter : TaxonomyEnumConverter<ProcessDataEncoding>
    {
        public static readonly ProcessDataEncodingConverter Singleton = new ProcessDataEncodingConverter();

        /// <summary>
        /// The JSON text uses the hyphenated "UTF-8", which the Utf8 member name alone would not
        /// give.
        /// </summary>
        public ProcessDataEncodingConverter() : base(new Dictionary<string, ProcessDataEncoding>
        {
            { "UTF-8", ProcessDataEncoding.Utf8 },
            { "ASCII", ProcessDataEncoding.Ascii }
        })
        {
        }
    }

    internal class ReferenceTypeConverter : TaxonomyEnumConverter<ReferenceType>
    {
        public static readonly ReferenceTypeConverter Singleton = new ReferenceTypeConverter();

        public ReferenceTypeConverter() : base(new Dictionary<string, ReferenceType>
        {
            { "ExterneRechnung", ReferenceType.ExterneRechnung },
            { "ExternerLieferschein", ReferenceType.ExternerLieferschein },
            { "ExterneSonstige", ReferenceType.ExterneSonstige },
            { "Transaktion", ReferenceType.Transaktion }
        })
        {
        }
    }

    internal class SignatureAlgorithmConverter : TaxonomyEnumConverter<SignatureAlgorithm>
    {
        public static readonly SignatureAlgorithmConverter Singleton = new SignatureAlgorithmConverter();

        /// <summary>
        /// The map holds two families of eight entries each, "ecdsa-plain-…" and "ecsdsa-plain-…",
        /// one per SHA-2 and SHA3 digest size from 224 to 512.
        /// </summary>
        public SignatureAlgorithmConverter() : base(new Dictionary<string, SignatureAlgorithm>
        {
            { "ecdsa-plain-SHA224", SignatureAlgorithm.EcdsaPlainSha224 },
            { "ecdsa-plain-SHA256", SignatureAlgorithm.EcdsaPlainSha256 },
            { "ecdsa-plain-SHA384", SignatureAlgorithm.EcdsaPlainSha384 },
            { "ecdsa-plain-SHA512", SignatureAlgorithm.EcdsaPlainSha512 },
            { "ecdsa-plain-SHA3-224", SignatureAlgorithm.EcdsaPlainSha3224 },
            { "ecdsa-plain-SHA3-256", SignatureAlgorithm.EcdsaPlainSha3256 },
            { "ecdsa-plain-SHA3-384", SignatureAlgorithm.EcdsaPlainSha3384 },
            { "ecdsa-plain-SHA3-512", SignatureAlgorithm.EcdsaPlainSha3512 },
            { "ecsdsa-plain-SHA224", SignatureAlgorithm.EcsdsaPlainSha224 },
            { "ecsdsa-plain-SHA256", SignatureAlgorithm.EcsdsaPlainSha256 },
            { "ecsdsa-plain-SHA384", SignatureAlgorithm.EcsdsaPlainSha384 },
            { "ecsdsa-plain-SHA512", SignatureAlgorithm.EcsdsaPlainSha512 },
            { "ecsdsa-plain-SHA3-224", SignatureAlgorithm.EcsdsaPlainSha3224 },
            { "ecsdsa-plain-SHA3-256", SignatureAlgorithm.EcsdsaPlainSha3256 },
            { "ecsdsa-plain-SHA3-384", SignatureAlgorithm.EcsdsaPlainSha3384 },
            { "ecsdsa-plain-SHA3-512", SignatureAlgorithm.EcsdsaPlainSha3512 }
        })
        {
        }
    }

    /// <summary>
    /// Business case of a line: read and written as the plain business case object.
    /// </summary>
    internal class BusinessCaseLineConverter : JsonConverter
    {
        public static readonly BusinessCaseLineConverter Singleton = new BusinessCaseLineConverter();

        /// <summary>
        /// Accepting BusinessCaseLine? means the line type is a struct, so a missing line is
        /// represented by its default value.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(BusinessCaseLine) || t == typeof(BusinessCaseLine?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes a default BusinessCaseLine rather than null, so a nullable line
            // property read from null JSON holds an empty line.
            if (reader.TokenType == JsonToken.Null) return new BusinessCaseLine();
            return new BusinessCaseLine { BusinessCaseLineClass = serializer.Deserialize<BusinessCaseLineClass>(reader) };
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            // Only the wrapped class is written, so the JSON holds the plain business case object
            // and reads back through the deserialization above.
            serializer.Serialize(writer, ((BusinessCaseLine)untypedValue).BusinessCaseLineClass);
        }
    }
}
