using NorleZo.Fiscalisation.Signing;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The service's trusted certificate store, for the country modules that are not built by dependency injection.
    /// </summary>
    public static class StaticTrustedCertificateStore
    {
        public static ITrustedCertificateStore TrustedCertificateStore { get; set; }
    }
}
