using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using NorleZo.FiscalService.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace NorleZo.FiscalService.Base.Swagger
{
    /// <summary>
    /// The service's Swagger document (v1) with the filters of <see cref="NorleZo.FiscalService.Swagger"/>.
    /// </summary>
    public static class SwaggerGenerator
    {
        public static void GenerateSwagger(SwaggerGenOptions c, string applicationName)
        {
            c.SwaggerDoc("v1", new OpenApiInfo { Title = "NorleZo Fiscalisation Service", Version = "v1" });

            // Model classes of the same name live in several namespaces (one per country).
            c.CustomSchemaIds(t => t.ToString());

            c.SchemaFilter<SwaggerExcludeFilter>();
            c.OperationFilter<SwaggerIgnoreParameterFilter>();

            // The XML documentation of the application, where it is built.
            string xmlFile = Path.Combine(AppContext.BaseDirectory, applicationName + ".xml");
            if (File.Exists(xmlFile))
            {
                c.IncludeXmlComments(xmlFile);
            }
        }
    }
}
