/*
 * For each operation, collects the properties of the action's parameter types that carry
 * JsonIgnore or SwaggerExclude. It hides them from the operation's parameters and from a
 * multipart/form-data request body's encoding and schema.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;
using System.Reflection;

namespace NorleZo.FiscalService.Swagger
{
	/// <summary>
	/// Remove properties in Schema definition which are marked "JsonIgonre" or "SwaggerExclude" attributes
	/// </summary>
	public class SwaggerIgnoreParameterFilter : IOperationFilter
	{
		public void Apply(OpenApiOperation operation, OperationFilterContext context)
		{
			var ignoredProperties = from p in context.MethodInfo.GetParameters()
							 from prop in p.ParameterType.GetProperties()
							 where prop.GetCustomAttribute<JsonIgnoreAttribute>() != null || prop.GetCustomAttribute<SwaggerExcludeAttribute>() != null
							 select prop;
			if (ignoredProperties.Any())
			{
				foreach (PropertyInfo property in ignoredProperties)
				{
					// Matching here is case-sensitive on the exact CLR name, unlike
					// SwaggerExcludeFilter, so a parameter whose name differs only in case stays
					// listed.
					operation.Parameters = operation.Parameters.Where((OpenApiParameter p) => !p.Name.Equals(property.Name, StringComparison.InvariantCulture)).ToList();
					if (operation.RequestBody?.Content?.ContainsKey("multipart/form-data") ?? false)
					{
						// Both removals are guarded by the content-type check, so operations
						// without a multipart body are left untouched.
						operation.RequestBody.Content["multipart/form-data"].Encoding.Remove(property.Name);
					}
					if (operation.RequestBody?.Content?.ContainsKey("multipart/form-data") ?? false)
					{
						operation.RequestBody.Content["multipart/form-data"].Schema.Properties.Remove(property.Name);
					}
				}
			}
		}
	}
}
