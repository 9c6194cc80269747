/*
 * Adds a Swashbuckle schema filter that appends the number and name of every enum value to the
 * description of each enum schema.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace NorleZo.FiscalService.Base.Swagger
{
    /// <summary>
    /// Lists the values of an enum (number = name) in the description of its schema.
    /// </summary>
    public class SwaggerEnumDescriptions : ISchemaFilter
    {
        public static void Add(SwaggerGenOptions c)
        {
            c.SchemaFilter<SwaggerEnumDescriptions>();
        }

        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            // Schemas of non-enum types are left as they are.
            if (schema == null || context?.Type == null || !context.Type.IsEnum)
            {
                return;
            }

            // For an enum with Cash = 0 and Card = 1 this yields "0 = Cash, 1 = Card".
            string values = string.Join(", ", Enum.GetValues(context.Type).Cast<object>().Select(v => $"{Convert.ToInt64(v)} = {v}"));
            // Any existing description stays first, with the values in parentheses after it.
            schema.Description = string.IsNullOrEmpty(schema.Description) ? values : $"{schema.Description} ({values})";
        }
    }
}
