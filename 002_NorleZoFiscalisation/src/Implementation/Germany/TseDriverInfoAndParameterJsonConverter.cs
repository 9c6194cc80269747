/*
 * Describes a German TSE driver with its parameter definitions, and reads stored driver parameters
 * from JSON into a list of Parameter name/value pairs. The converter accepts two stored shapes, a
 * JSON array and a JSON object, and only reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Configuration.Attributes;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class TseDriverInfo
    {
        public TseDriver TseDriver { get; set; }
        public bool UseGuid { get; set; }
        public List<ParameterInfo> Parameters { get; set; }
    }

    public class TseParameterJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Any type is accepted, so the values it converts depend on where the converter is
            // attached.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            List<Parameter> ret = new List<Parameter>();

            if (reader.TokenType == JsonToken.StartArray)
            {
                //old style where parameters were saved in an array
                serializer.Populate(reader, ret);
                return ret;
            }

            JObject jsonObject = JObject.Load(reader);

            // Each property of the object becomes one Parameter holding its value as text, so
            // {"Port": 8080} yields Parameter("Port", "8080").
            foreach (dynamic child in jsonObject.Children())
            {
                ret.Add(new Parameter(child.Name, child.Value.ToString()));
            }

            return ret;
        }

        /// <summary>
        /// With CanWrite false, Json.NET writes with its default serialisation and does not call
        /// WriteJson.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("Writing tse parameters is not supported.");
        }
    }
}
