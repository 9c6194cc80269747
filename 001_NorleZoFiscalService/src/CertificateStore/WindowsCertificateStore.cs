/*
 * Exposes the operating system's Personal ("My") X.509 store at one store location through the
 * same interface as the file-based store. Each call opens the store, does a single add, remove or
 * find, and closes it again, so no state is held besides the location. Lookups rely on the
 * platform's Find. The dictionary subject filter narrows a subject-name search by parsing each
 * subject into name=value pairs.
 */
using NorleZo.Fiscalisation.Signing;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.FiscalService.CertificateStore
{
    public class WindowsCertificateStore : ITrustedCertificateStore
    {
        private readonly StoreLocation _storeLocation;

        /// <summary>
        /// Off Windows only CurrentUser is accepted; any other location throws here rather than on
        /// first store access.
        /// </summary>
        public WindowsCertificateStore(StoreLocation storeLocation)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && storeLocation != StoreLocation.CurrentUser)
            {
                throw new PlatformNotSupportedException($"{nameof(WindowsCertificateStore)} with on other OS than windows only support store location {StoreLocation.CurrentUser}");
            }

            _storeLocation = storeLocation;
        }

        public void StoreCertificate(byte[] certificatePfx, string pfxPassword)
        {
            // LocalMachine puts the private key in the machine key set, any other location in the
            // user's; PersistKeySet keeps the key after the certificate object is disposed, so the
            // stored certificate still has it.
            X509KeyStorageFlags keyStorageFlags = _storeLocation == StoreLocation.LocalMachine
                ? System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet
                : System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.UserKeySet | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet;

            using (X509Certificate2 cert = new X509Certificate2(certificatePfx, pfxPassword, keyStorageFlags))
            using (var store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, _storeLocation))
            {
                store.Open(OpenFlags.ReadWrite);

                store.Add(cert);

                store.Close();
            }
        }

        /// <summary>
        /// validOnly is handed to Find, which then returns only certificates that validate; the
        /// collection remains usable after the store is closed.
        /// </summary>
        public X509Certificate2Collection GetCertificateBySerialNumber(string serialNumber, bool validOnly = false)
        {
            using (var store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, _storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, validOnly);
                store.Close();

                return certificates;
            }
        }

        public X509Certificate2Collection GetCertificateByThumbprint(string thumbprint, bool validOnly = false)
        {
            using (var store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, _storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, validOnly);
                store.Close();

                return certificates;
            }
        }

        public X509Certificate2Collection GetCertificates(string subjectName, bool validOnly = false)
        {
            using (var store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, _storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindBySubjectName, subjectName, validOnly);
                store.Close();

                return certificates;
            }
        }

        /// <summary>
        /// The value of the dictionary's first entry in enumeration order picks candidates through
        /// a subject-name search, and each candidate is kept only if every key/value pair appears
        /// in its subject, compared case-insensitively. An empty filter throws ArgumentException.
        /// </summary>
        public X509Certificate2Collection GetCertificates(Dictionary<string, string> subjectFilter, bool validOnly = false)
        {
            if (subjectFilter.Count <= 0)
                throw new ArgumentException(nameof(subjectFilter));

            X509Certificate2Collection subjectNameCandidates = GetCertificates(subjectFilter.ElementAt(0).Value, validOnly);

            // Example: subject "CN=Shop 1, O=Example, C=DE" yields CN/Shop 1, O/Example and C/DE;
            // filter {CN: "Shop 1", C: "de"} matches, {OU: "x"} does not. Pieces without exactly
            // one "=" are left out of the comparison.
            var result = subjectNameCandidates.Where(cert =>
            {
                // check if every filter attribute is found in the subject
                var subjectParts = cert.Subject.Split(',').Select(attrStr => new { attrStr, parts = attrStr.Split("=") }).Where(a => a.parts.Length == 2).Select(a => new { a.attrStr, attrName = a.parts[0].Trim() }).Select(a => new { a.attrName, attrValue = a.attrStr.Split("=")[1].Trim() }).ToList();

                foreach (var item in subjectFilter)
                {
                    bool found = subjectParts.Any(ca => ca.attrName.Equals(item.Key, StringComparison.OrdinalIgnoreCase) && ca.attrValue.Equals(item.Value, StringComparison.OrdinalIgnoreCase));

                    if (!found)
                        return false;

                }
                return true;
            }).ToArray();

            return new X509Certificate2Collection(result);
        }

        public void RemoveCertificate(X509Certificate2 certificate)
        {
            using (var store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, _storeLocation))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
                store.Close();
            }
        }
    }
}
