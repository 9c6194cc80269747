/*
 * Three levels of how strongly a value is required: mandatory, mandatory if available, and
 * optional.
 */
namespace NorleZo.Fiscalisation.Entities
{
    public enum MandatoryType
    {
        Mandatory,
        MandatoryIfAvailable,
        Optional
    }
}
