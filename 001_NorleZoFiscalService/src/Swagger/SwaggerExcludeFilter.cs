/*
 * Removes from a generated OpenAPI schema every property whose CLR property carries
 * SwaggerExcludeAttribute.
 */
using Microsoft.OpenApi.Models;
using NorleZo.Fiscalisation.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;
using System.Reflection;

namespace NorleZo.FiscalService.Swagger
{
	/// <summary>
	/// Filter for properties in Schema definition to allow hiding part of model
	/// </summary>
	public class SwaggerExcludeFilter : ISchemaFilter
	{
		public void Apply(OpenApiSchema schema, SchemaFilterContext context)
		{
			if (schema?.Properties == null || context == null || context.Type == null)
			{
				return;
			}
			var swaggerExludeProperties = from t in context.Type.GetProperties()
										  where t.GetCustomAttribute<SwaggerExcludeAttribute>() != null
										  select t;

			foreach (var excludedProperty in swaggerExludeProperties)
			{
				// Names are compared case-insensitively, so the CLR property ApiSecret removes the
				// schema key apiSecret. An excluded property with no matching key changes nothing.
				string propertyToRemove = schema.Properties.Keys.SingleOrDefault((string sd) => sd.ToLower() == excludedProperty.Name.ToLower());
				if (propertyToRemove != null)
				{
					schema.Properties.Remove(propertyToRemove);
				}
			}
		}
	}
}
