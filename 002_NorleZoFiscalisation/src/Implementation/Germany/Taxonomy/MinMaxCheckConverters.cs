namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Checks the length of a string against the bounds of the taxonomy schema when reading and writing.
    /// </summary>
    internal abstract class MinMaxLengthCheckConverterBase : JsonConverter
    {
        private readonly int _min;
        private readonly int _max;

        protected MinMaxLengthCheckConverterBase(int min, int max)
        {
            _min = min;
            _max = max;
        }

        public override bool CanConvert(Type t) => t == typeof(string);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            var value = serializer.Deserialize<string>(reader);
            if (value.Length >= _min && value.Length <= _max)
            {
                return value;
            }
            throw new Exception("Cannot unmarshal type string");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            var value = (string)untypedValue;
            if (value.Length >= _min && value.Length <= _max)
            {
                serializer.Serialize(writer, value);
                return;
            }
            throw new Exception("Cannot marshal type string");
        }
    }

    /// <summary>
    /// Checks a decimal (or decimal?) against the bounds of the taxonomy schema when reading and writing.
    /// </summary>
    internal abstract class MinMaxValueCheckConverterBase : JsonConverter
    {
        private readonly decimal _min;
        private readonly decimal _max;

        protected MinMaxValueCheckConverterBase(decimal min, decimal max)
        {
            _min = min;
            _max = max;
        }

        public override bool CanConvert(Type t) => t == typeof(decimal) || t == typeof(decimal?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<decimal>(reader);
            if (value >= _min && value <= _max)
            {
                return value;
            }
            throw new Exception("Cannot unmarshal type decimal");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (decimal)untypedValue;
            if (value >= _min && value <= _max)
            {
                serializer.Serialize(writer, value);
                return;
            }
            throw new Exception("Cannot marshal type decimal");
        }
    }

    /// <summary>Length 1 to 40: business case names and item group ids.</summary>
    internal class PurpleMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public PurpleMinMaxLengthCheckConverter() : base(1, 40) { }
    }

    /// <summary>Length 1 to 10: postal codes.</summary>
    internal class StickyMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public StickyMinMaxLengthCheckConverter() : base(1, 10) { }
    }

    /// <summary>Length 1 to 50: ids, brands, models, item numbers and GTINs.</summary>
    internal class IndigoMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public IndigoMinMaxLengthCheckConverter() : base(1, 50) { }
    }

    /// <summary>Length 1 to 20: tax numbers.</summary>
    internal class IndecentMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public IndecentMinMaxLengthCheckConverter() : base(1, 20) { }
    }

    /// <summary>Length 1 to 15: VAT id numbers.</summary>
    internal class HilariousMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public HilariousMinMaxLengthCheckConverter() : base(1, 15) { }
    }

    /// <summary>Length 1 to 70: cash register serial numbers.</summary>
    internal class AmbitiousMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public AmbitiousMinMaxLengthCheckConverter() : base(1, 70) { }
    }

    /// <summary>Length 1 to 55: VAT definition descriptions.</summary>
    internal class CunningMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public CunningMinMaxLengthCheckConverter() : base(1, 55) { }
    }

    /// <summary>Length 0 to 40: first and last transaction ids of a closing.</summary>
    internal class MagentaMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public MagentaMinMaxLengthCheckConverter() : base(0, 40) { }
    }

    /// <summary>Length 1 to 68: TSE serial numbers.</summary>
    internal class FriskyMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public FriskyMinMaxLengthCheckConverter() : base(1, 68) { }
    }

    /// <summary>Length 0 to 255: line texts.</summary>
    internal class MischievousMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public MischievousMinMaxLengthCheckConverter() : base(0, 255) { }
    }

    /// <summary>Length 1 to 255: receipt notes.</summary>
    internal class BraggadociousMinMaxLengthCheckConverter : MinMaxLengthCheckConverterBase
    {
        public BraggadociousMinMaxLengthCheckConverter() : base(1, 255) { }
    }

    /// <summary>Range -9999999999.99999 to 9999999999.99999: VAT amounts and unit prices.</summary>
    internal class PurpleMinMaxValueCheckConverter : MinMaxValueCheckConverterBase
    {
        public PurpleMinMaxValueCheckConverter() : base(-9999999999.99999m, 9999999999.99999m) { }
    }

    /// <summary>Range -9999999999.99 to 9999999999.99: receipt and payment amounts.</summary>
    internal class FluffyMinMaxValueCheckConverter : MinMaxValueCheckConverterBase
    {
        public FluffyMinMaxValueCheckConverter() : base(-9999999999.99m, 9999999999.99m) { }
    }

    /// <summary>Range -9999999999.999 to 9999999999.999: quantities.</summary>
    internal class StickyMinMaxValueCheckConverter : MinMaxValueCheckConverterBase
    {
        public StickyMinMaxValueCheckConverter() : base(-9999999999.999m, 9999999999.999m) { }
    }

    /// <summary>Range 0 to 100: VAT percentages.</summary>
    internal class TentacledMinMaxValueCheckConverter : MinMaxValueCheckConverterBase
    {
        public TentacledMinMaxValueCheckConverter() : base(0m, 100m) { }
    }
}
