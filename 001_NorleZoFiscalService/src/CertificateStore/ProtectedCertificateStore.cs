/*
 * Keeps fiscal signing certificates as encrypted files in one directory, each holding a PFX
 * protected by an ASP.NET Core data protector and named after its thumbprint. An in-memory map
 * from thumbprint to entry is built on first use by decrypting every stored file. StoreCertificate
 * and RemoveCertificate keep file and map in step. The lookups filter the map's entries, then
 * decrypt each matching file again and return fresh certificate objects.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Signing;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.FiscalService.CertificateStore
{
    public class ProtectedCertificateStore : ITrustedCertificateStore
    {
        /// <summary>
        /// Data-protection purpose string: files protected under it can only be unprotected by a
        /// protector made with this same purpose, so changing it leaves existing files unreadable.
        /// </summary>
        private const string PURPOSE = "TrustedFiscalService_CertificateStore";
        /// <summary>
        /// Used both to build file names in _CreateCertificateStoragePath and as the filter when
        /// _InitializeCache lists the directory.
        /// </summary>
        private const string CERTIFIATE_STORAGE_FILE_EXTENSION = "dat";

        private readonly System.Lazy<IDataProtector> _lazyProtector;
        private readonly ILogger _logger;
        private readonly string _certificateStorageDirectory;
        /// <summary>
        /// Keyed by certificate thumbprint, one entry per stored file; queries match on these
        /// entries and only touch disk for the matches.
        /// </summary>
        private readonly System.Lazy<ConcurrentDictionary<string, ProtectedCertificateCacheEntry>> _lazyCache;

        /// <summary>
        /// Only the arguments and the directory's existence are checked here; protector and cache
        /// are created on first use, so key or file problems surface on the first call rather than
        /// at construction.
        /// </summary>
        public ProtectedCertificateStore(ILogger<ProtectedCertificateStore> logger, string certificateStorageDirectory, IDataProtectionProvider dataProtectionProvider)
        {
            System.ArgumentNullException.ThrowIfNull(dataProtectionProvider);

            if (string.IsNullOrEmpty(certificateStorageDirectory))
            {
                throw new System.ArgumentNullException("certificateStorageDirectory");
            }
            System.ArgumentNullException.ThrowIfNull(logger);

            if (!System.IO.Directory.Exists(certificateStorageDirectory))
            {
                throw new System.ArgumentException("Certificate Storage Directory do not exist. " + certificateStorageDirectory);
            }

            _logger = logger;
            _certificateStorageDirectory = certificateStorageDirectory;
            _lazyProtector = new System.Lazy<IDataProtector>(() => dataProtectionProvider.CreateProtector(PURPOSE));
            // With Lazy<T>'s default thread-safety mode, _InitializeCache runs once even if
            // several threads reach Cache at the same time.
            _lazyCache = new System.Lazy<ConcurrentDictionary<string, ProtectedCertificateCacheEntry>>(_InitializeCache);
        }

        private IDataProtector Protector
        {
            get
            {
                return _lazyProtector.Value;
            }
        }

        private ConcurrentDictionary<string, ProtectedCertificateCacheEntry> Cache
        {
            get
            {
                return _lazyCache.Value;
            }
        }

        #region ITrustedCertificateStore
        /// <summary>
        /// Matches on the cached entry (and its own validity check when validOnly is set), then
        /// decrypts and loads each matching file anew; a file that can no longer be read yields
        /// null and is dropped rather than failing the call. The other three lookups follow the
        /// same shape with a different match.
        /// </summary>
        public X509Certificate2Collection GetCertificateBySerialNumber(string serialNumber, bool validOnly = false)
        {
            var certificates = from item in Cache
                               select item.Value
                               into cert
                               where cert.SerialNumberEquals(serialNumber) && (!validOnly || cert.IsValid())
                               select _ReadCertificate(cert.FilePath)
                               into cert
                               where cert != null
                               select cert;

            // The returned certificates are new instances the store never disposes, so the caller
            // owns them.
            return new X509Certificate2Collection(certificates.ToArray());
        }

        public X509Certificate2Collection GetCertificateByThumbprint(string thumbprint, bool validOnly = false)
        {
            var certificates = from item in Cache
                               select item.Value
                               into cert
                               where cert.ThumbprintEquals(thumbprint) && (!validOnly || cert.IsValid())
                               select _ReadCertificate(cert.FilePath)
                               into cert
                               where cert != null
                               select cert;

            return new X509Certificate2Collection(certificates.ToArray());
        }

        public X509Certificate2Collection GetCertificates(string subjectName, bool validOnly = false)
        {
            var certificates = from item in Cache
                               select item.Value
                               into cert
                               where cert.Contains(subjectName) && (!validOnly || cert.IsValid())
                               select _ReadCertificate(cert.FilePath)
                               into cert
                               where cert != null
                               select cert;

            return new X509Certificate2Collection(certificates.ToArray());
        }

        public X509Certificate2Collection GetCertificates(Dictionary<string, string> subjectFilter, bool validOnly = false)
        {
            var certificates = from item in Cache
                               select item.Value
                               into cert
                               where cert.ContainsAll(subjectFilter) && (!validOnly || cert.IsValid())
                               select _ReadCertificate(cert.FilePath)
                               into cert
                               where cert != null
                               select cert;

            return new X509Certificate2Collection(certificates.ToArray());
        }

        /// <summary>
        /// Works from the thumbprint alone; a missing file is not an error, and the cache entry is
        /// removed either way.
        /// </summary>
        public void RemoveCertificate(X509Certificate2 certificate)
        {
            string certFilePath = _CreateCertificateStoragePath(certificate.Thumbprint);

            if (System.IO.File.Exists(certFilePath))
            {
                System.IO.File.Delete(certFilePath);
            }

            Cache.TryRemove(certificate.Thumbprint, out _);
        }

        /// <summary>
        /// Exportable is needed for the re-export below, and EphemeralKeySet keeps the key out of
        /// any OS key store. Storing a certificate with an existing thumbprint overwrites its file
        /// and replaces its cache entry.
        /// </summary>
        public void StoreCertificate(byte[] certificatePfx, string pfxPassword)
        {
            ProtectedCertificateCacheEntry entry;
            using (var cert = new X509Certificate2(certificatePfx, pfxPassword, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.EphemeralKeySet))
            {
                // Re-exporting with an empty password makes every stored file open with "", which
                // is what _ReadCertificate passes; with an empty password the bytes are stored as
                // given.
                if (!string.IsNullOrEmpty(pfxPassword))
                {
                    certificatePfx = cert.Export(X509ContentType.Pfx, "");
                }

                byte[] protectedCertificatePfx = Protector.Protect(certificatePfx);
                string certFilePath = _CreateCertificateStoragePath(cert.Thumbprint);

                System.IO.File.WriteAllBytes(certFilePath, protectedCertificatePfx);
                entry = ProtectedCertificateCacheEntry.FromCertificate(cert, certFilePath);
                Cache.AddOrUpdate(cert.Thumbprint, entry, (string key, ProtectedCertificateCacheEntry oldValue) => entry);
            }
        }

        #endregion

        /// <summary>
        /// Per-file failures are logged inside _ReadCertificate and that file skipped; anything
        /// else, such as a failed directory listing, is logged here and whatever was collected so
        /// far is returned. Two files with the same thumbprint leave the one read last.
        /// </summary>
        private ConcurrentDictionary<string, ProtectedCertificateCacheEntry> _InitializeCache()
        {
            var result = new ConcurrentDictionary<string, ProtectedCertificateCacheEntry>();

            try
            {
                foreach (string certFilePath in System.IO.Directory.GetFiles(_certificateStorageDirectory, "*." + CERTIFIATE_STORAGE_FILE_EXTENSION))
                {
                    // The certificate is disposed as soon as its entry is built; lookups reload it
                    // from the entry's file path.
                    using (X509Certificate2? cert = _ReadCertificate(certFilePath))
                    {
                        if (cert == null)
                        {
                            continue;
                        }

                        result[cert.Thumbprint] = ProtectedCertificateCacheEntry.FromCertificate(cert, certFilePath);
                    }
                }
            }
            catch (System.Exception exc)
            {
                _logger.LogError(exc, "error while initializing protected certificate cache");
            }
            return result;
        }

        /// <summary>
        /// Any read, unprotect or parse failure is logged with the path and returns null, which
        /// every caller treats as "skip this file".
        /// </summary>
        private X509Certificate2? _ReadCertificate(string certFilePath)
        {
            try
            {
                byte[] protectedCertificatePfx = System.IO.File.ReadAllBytes(certFilePath);
                byte[] certificatePfx = Protector.Unprotect(protectedCertificatePfx);

                return new X509Certificate2(certificatePfx, "", X509KeyStorageFlags.EphemeralKeySet);
            }
            catch (System.Exception exc)
            {
                _logger.LogError(exc, $"Error while reading protected certifiate ({certFilePath}). The certificate will be ignored");
            }
            return null;
        }

        /// <summary>
        /// Example: thumbprint "AB12" gives "&lt;directory&gt;/AB12.dat", the same name
        /// RemoveCertificate derives to find the file.
        /// </summary>
        private string _CreateCertificateStoragePath(string thumbprint)
        {
            return System.IO.Path.Combine(_certificateStorageDirectory, $"{thumbprint}.{CERTIFIATE_STORAGE_FILE_EXTENSION}");
        }
    }
}
