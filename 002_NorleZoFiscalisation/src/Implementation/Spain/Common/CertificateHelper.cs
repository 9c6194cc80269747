/*
 * Hashes the complete encoded bytes (RawData) of an X.509 certificate with SHA-256 or SHA-512.
 * Both methods throw on a null certificate and dispose their hash object after the single use.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Spain.Common
{
    internal class CertificateHelper
    {
        public static byte[] GetCertHash256(X509Certificate2 cert)
        {
            if (cert == null)
            {
                throw new ArgumentNullException("cert");
            }

            using (HashAlgorithm alg = SHA256.Create())
            {
                // SHA-256 yields 32 bytes here, while GetCertHash512 yields 64 bytes for the same
                // certificate.
                return alg.ComputeHash(cert.RawData);
            }
        }

        public static byte[] GetCertHash512(X509Certificate2 cert)
        {
            if (cert == null)
            {
                throw new ArgumentNullException("cert");
            }

            using (HashAlgorithm alg = SHA512.Create())
            {
                return alg.ComputeHash(cert.RawData);
            }
        }
    }
}
