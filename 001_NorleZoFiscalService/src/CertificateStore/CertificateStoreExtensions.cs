/*
 * Builds and registers certificate stores for dependency injection. The protected store pairs a
 * certificate storage directory with an ASP.NET Core Data Protection provider. The direct factory
 * builds its own provider from a key directory when none is given. The service-collection
 * extension instead configures data protection in the container and registers a singleton whose
 * factory resolves that provider and a logger. The Windows variant only wraps a StoreLocation.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using NorleZo.Fiscalisation.Signing;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.FiscalService.CertificateStore
{
    public static class CertificateStoreExtensions
    {
        public static ProtectedCertificateStore CreateProtectedCertificateStore(string certificateStorageDirectory, string applicationName = null, string keyDirectory = null, X509Certificate2 protectKeyCertificate = null, IDataProtectionProvider provider = null, ILogger<ProtectedCertificateStore> logger = null)
        {
            // When no provider is supplied, keyDirectory must name a directory; it is created if
            // missing and the key ring is persisted there.
            if (provider == null)
            {
                DirectoryInfo keyDir = new DirectoryInfo(keyDirectory);
                if (!keyDir.Exists)
                {
                    keyDir.Create();
                }

                provider = DataProtectionProvider.Create(
                    keyDir,
                    configure =>
                    {
                        // An empty application name leaves the Data Protection default in place;
                        // stores that must unprotect each other's data need the same name.
                        if (!string.IsNullOrEmpty(applicationName))
                        {
                            configure.SetApplicationName(applicationName);
                        }

                        if (protectKeyCertificate != null)
                        {
                            configure.ProtectKeysWithCertificate(protectKeyCertificate);
                        }
                    });
            }

            // A null logger falls back to NullLogger, so the store always receives a logger
            // instance.
            if (logger == null)
            {
                logger = new NullLogger<ProtectedCertificateStore>();
            }

            return new ProtectedCertificateStore(logger, certificateStorageDirectory, provider);
        }

        public static IServiceCollection AddProtectedCertificateStore(this IServiceCollection services, string certificateStorageDirectory, string applicationName = null, string keyDirectory = null, X509Certificate2 protectKeyCertificate = null)
        {
            // Options go to the container's shared data protection builder, so they apply to every
            // consumer of IDataProtectionProvider in the container, not only to this store.
            IDataProtectionBuilder dataProtectionBuilder = services.AddDataProtection();

            if (!string.IsNullOrEmpty(applicationName))
            {
                dataProtectionBuilder.SetApplicationName(applicationName);
            }

            // Without a key directory, the keys stay wherever the Data Protection defaults put
            // them.
            if (!string.IsNullOrEmpty(keyDirectory))
            {
                DirectoryInfo keyDir = new DirectoryInfo(keyDirectory);
                if (!Directory.Exists(keyDirectory))
                {
                    keyDir.Create();
                }

                dataProtectionBuilder.PersistKeysToFileSystem(keyDir);
            }

            if (protectKeyCertificate != null)
            {
                dataProtectionBuilder.ProtectKeysWithCertificate(protectKeyCertificate);
            }

            // The storage directory is created at registration time, before any store instance
            // exists.
            if (!Directory.Exists(certificateStorageDirectory))
            {
                Directory.CreateDirectory(certificateStorageDirectory);
            }

            // Singleton: the store is built on first resolution from the container's provider and
            // logger. Because a provider is passed, the factory skips building its own from the
            // other arguments.
            services.AddSingleton<ITrustedCertificateStore>((s) => CreateProtectedCertificateStore(certificateStorageDirectory, applicationName, keyDirectory, protectKeyCertificate, s.GetRequiredService<IDataProtectionProvider>(), s.GetRequiredService<ILogger<ProtectedCertificateStore>>()));

            return services;
        }

        public static WindowsCertificateStore CreateWindowsCertificateStore(StoreLocation storeLocation)
        {
            return new WindowsCertificateStore(storeLocation);
        }

        public static IServiceCollection AddWindowsCertificateStore(this IServiceCollection services, StoreLocation storeLocation)
        {
            // Transient: every resolution of ITrustedCertificateStore gets a new
            // WindowsCertificateStore for the same location.
            services.AddTransient<ITrustedCertificateStore>((s) => CreateWindowsCertificateStore(storeLocation));

            return services;
        }
    }
}
