/*
 * Certificate issuers with explicit codes; Unkown sits far apart at 1000.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public enum SecurityCertificateIssuer
    {
        ATrust = 1,

        GlobalTrust = 2,

        PrimeSign = 3,

        Test = 9,

        Unkown = 1000,
    }
}
