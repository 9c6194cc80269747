/*
 * Reads TSE parameters from JSON into a List<ConfigurationParameter>. It accepts either an array
 * of parameter objects or a single object whose properties are name/value pairs, and JSON null
 * gives an empty list, not null. CanWrite is false, so Json.NET writes with its default handling.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class TseParameterJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var result = new List<ConfigurationParameter>();
            if (reader.TokenType == JsonToken.Null)
            {
                return result;
            }
            if (reader.TokenType == JsonToken.StartArray)
            {
                serializer.Populate(reader, result);
            }
            else
            {
                var parameterObject = JObject.Load(reader);
                foreach (dynamic child in parameterObject.Children())
                {
                    // Each property becomes one parameter; e.g. {"apiKey":"abc"} yields name
                    // apiKey and value abc, with false passed as the third argument.
                    result.Add(new ConfigurationParameter(child.Name, child.Value.ToString(), false));
                }
            }
            return result;
        }

        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
