using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Cloud
{
	/// <summary>
	/// contains details on the cloudfunction call
	/// that performs a call on the cloud backend
	/// </summary>
	public class CloudFunctionCall
	{
		/// <summary>
		/// the cloud function url to call
		/// </summary>
		public string FunctionRelativeUrl { get; set; }

		/// <summary>
		/// the http method of the call
		/// </summary>
		public Method Method { get; set; }

		/// <summary>
		/// the parameter to send to the cloud
		/// </summary>
		public Object Body { get; set; }

		/// <summary>
		/// list of parameters to use for calling
		/// </summary>
		public List<CloudFunctionCallParameter> Parameters { get; set; } = new List<CloudFunctionCallParameter>();

		/// <summary>
		/// json ignored prop: Converts the parameters to an RestSharp Parameter array
		/// </summary>
		[JsonIgnore]
		public Parameter[] RestSharpParameters
		{
			// Returns null rather than an empty array when Parameters is null, so callers must
			// check for null before passing the result on.
			get
			{
				if (Parameters == null)
					return null;
				// Each parameter is mapped with the encode flag set to true, so the value gets
				// URL-encoded when sent.
				return Parameters.Select(s => new Parameter(s.Name, s.Value, s.ParameterType, true)).ToArray();
			}
		}

		public string GetFilename()
		{
			// The stamp has millisecond precision, so two calls made within the same millisecond
			// get the same file name.
			return string.Format(Constants.CloudStoreConstants.FS_FUNCTIONCALL_FILE_NAME_FORMAT, "F",
				DateTime.UtcNow.ToString("yyyyMMddHHmmssfff"));           // time and date of request
		}
	}
}
