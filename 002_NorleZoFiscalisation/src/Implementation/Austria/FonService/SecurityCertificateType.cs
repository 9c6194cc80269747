/*
 * Certificate kinds; SecurityCard has value 0, so it is the default.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public enum SecurityCertificateType
    {
        SecurityCard = 0,

        Hsm = 1,

        ServiceProviderHsm = 2,
    }
}
