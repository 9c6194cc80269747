/*
 * URL request kinds with implicit values 0 to 3, set by declaration order.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public enum UrlTypeRequest
    {
        CertificateAuthority,

        Certificate,

        Sign,

        CertificatePem,
    }
}
