using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace NorleZo.FiscalService.Swagger;
/// <summary>
/// Add custom models to Schema
/// </summary>
/// <typeparam name="T">Model to add</typeparam>
public class CustomModelDocumentFilter<T> : IDocumentFilter where T : class
{
	/// <summary>
	/// Forces T into the schema list even when no operation refers to it.
	/// </summary>
	public void Apply(OpenApiDocument openapiDoc, DocumentFilterContext context)
	{
		context.SchemaGenerator.GenerateSchema(typeof(T), context.SchemaRepository);
	}
}
