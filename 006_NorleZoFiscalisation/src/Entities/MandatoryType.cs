/*
 * Three grades of requirement: mandatory, mandatory when available, or optional.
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
