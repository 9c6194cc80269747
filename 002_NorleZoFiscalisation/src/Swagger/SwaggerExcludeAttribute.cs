/*
 * Marks a property; it carries no data, so only its presence counts.
 */
namespace NorleZo.Fiscalisation.Swagger;

[System.AttributeUsage(System.AttributeTargets.Property)]
public class SwaggerExcludeAttribute : System.Attribute
{
    public SwaggerExcludeAttribute()
    {
    }
}
