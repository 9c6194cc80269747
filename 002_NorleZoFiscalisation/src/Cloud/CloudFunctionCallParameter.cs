using Newtonsoft.Json;
using RestSharp;
using System;

namespace NorleZo.Fiscalisation.Cloud
{
	/// <summary>
	/// Holds one named HTTP parameter for a queued call, and its Value is written and read through
	/// ValueEntityConverter so that it keeps its type.
	/// </summary>
	public class CloudFunctionCallParameter
	{
		/// <summary>
		/// This parameterless constructor is needed so Json.NET can build the object before it
		/// fills in Value through the private setter.
		/// </summary>
		public CloudFunctionCallParameter()
		{

		}
		/// <summary>
		/// The typed overloads restrict what ends up in Value, because its private setter can only
		/// be reached from here or through the JSON converter.
		/// </summary>
		public CloudFunctionCallParameter(string name, ValueEntity value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, long value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, int value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, DateTime value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}

		public CloudFunctionCallParameter(string name, DateTimeOffset value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, string value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, Guid value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		/// <summary>
		/// Any enum is accepted and stored boxed, so the converter sees the enum's own type.
		/// </summary>
		public CloudFunctionCallParameter(string name, Enum value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
		}
		public CloudFunctionCallParameter(string name, bool value, ParameterType parameterType)
		{
			Name = name;
			Value = value;
			ParameterType = parameterType;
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
