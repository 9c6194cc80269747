/*
 * Levels of POS certification a country demands, returned by
 * IFiscalCountryProperties.CertificationType.
 */
namespace NorleZo.Fiscalisation.Implementation
{
    public enum CertificationType
    {
        NotNecessary,
        Optional,
        Mandatory,
        MiniPos
    }

}
