/*
 * Holds one named value for a cloud function call, plus the RestSharp parameter type that says
 * where the value goes in the HTTP request (query string by default). Each typed constructor only
 * stores the name, the value and the type. Value has a private setter, so outside code sets it
 * through a constructor, and Json.NET fills it through [JsonProperty] using ValueEntityConverter.
 */
using Newtonsoft.Json;
using RestSharp;
using System;

namespace NorleZo.Fiscalisation.Cloud
{
	public class CloudFunctionCallParameter
	{
		/// <summary>
		/// Lets the JSON deserializer create an instance before it fills the properties.
		/// </summary>
		public CloudFunctionCallParameter()
		{

		}
		/// <summary>
		/// The ValueEntity is stored as a plain object, and ValueEntityConverter handles it when
		/// the parameter is serialized.
		/// </summary>
		public CloudFunctionCallParameter(string name, ValueEntity value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, long value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, int value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, DateTime value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}

		public CloudFunctionCallParameter(string name, DateTimeOffset value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, string value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, Guid value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		/// <summary>
		/// Takes System.Enum, so one overload fits a value of any enum type.
		/// </summary>
		public CloudFunctionCallParameter(string name, Enum value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}
		public CloudFunctionCallParameter(string name, bool value, ParameterType type = ParameterType.QueryString)
		{
			Name = name;
			Value = value;
			ParameterType = type;
		}

		/// <summary>
		/// the parameter name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// the parameter value
		/// </summary>
		[JsonProperty]
        [JsonConverter(typeof(Entities.ValueEntityConverter))]
        public object Value { get; private set; }

		/// <summary>
		/// the http parameter type
		/// </summary>
		public ParameterType ParameterType { get; set; }
	}
}
