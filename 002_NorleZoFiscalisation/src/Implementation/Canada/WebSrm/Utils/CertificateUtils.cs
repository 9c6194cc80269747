using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils
{
    /// <summary>
    /// The SEV's key pair and certificate request for the WEB-SRM enrolment, and the certificates WEB-SRM returns.
    /// </summary>
    internal static class CertificateUtils
    {
        /// <summary>
        /// A new P-256 key pair and a PKCS#10 request (PEM) signed with it, for a subject written as
        /// "CN=..;O=..;SN=..;OU=..;GN=..;L=..;S=..;C=.." (SN surname, GN given name, S state or province).
        /// </summary>
        internal static (AsymmetricCipherKeyPair, string) CreateCSR2(string subject)
        {
            var generator = new ECKeyPairGenerator("ECDSA");
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();

            var attributes = subject.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Split('=', 2)).ToList();
            var oids = attributes.Select(a => _AttributeOid(a[0].Trim())).ToList();
            var values = attributes.Select(a => a.Length > 1 ? a[1] : "").ToList();
            var request = new Pkcs10CertificationRequest(new Asn1SignatureFactory("SHA256WITHECDSA", keys.Private), new X509Name(oids, values), keys.Public, new DerSet());

            string csr = "-----BEGIN CERTIFICATE REQUEST-----\n" + Convert.ToBase64String(request.GetEncoded()) + "\n-----END CERTIFICATE REQUEST-----";
            return (keys, csr);
        }

        /// <summary>
        /// The DER bytes of a certificate given in PEM (or as bare Base64).
        /// </summary>
        internal static byte[] GetCertificateByteArray(string certificatePem)
        {
            string base64 = certificatePem.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
            return Convert.FromBase64String(string.Concat(base64.Where(c => !char.IsWhiteSpace(c))));
        }

        /// <summary>
        /// The BouncyCastle private key as a .NET ECDsa (its public point computed from it), to join to the certificate.
        /// </summary>
        internal static ECDsa ConvertToDotNetECDsa(ECPrivateKeyParameters privateKey)
        {
            var q = privateKey.Parameters.G.Multiply(privateKey.D).Normalize();
            int size = (privateKey.Parameters.Curve.FieldSize + 7) / 8;
            return ECDsa.Create(new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                D = _Fixed(privateKey.D.ToByteArrayUnsigned(), size),
                Q = new System.Security.Cryptography.ECPoint
                {
                    X = _Fixed(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), size),
                    Y = _Fixed(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), size)
                }
            });
        }

        /// <summary>
        /// True once more than half of the time between NotBefore and NotAfter has passed: then the certificates are renewed.
        /// </summary>
        internal static bool IsCertificatePastHalfValidity(X509Certificate2 certificate)
        {
            DateTime notBefore = certificate.NotBefore.ToUniversalTime();
            DateTime notAfter = certificate.NotAfter.ToUniversalTime();
            return DateTime.UtcNow > notBefore + TimeSpan.FromTicks((notAfter - notBefore).Ticks / 2);
        }

        private static DerObjectIdentifier _AttributeOid(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "SN": return X509Name.Surname;
                case "GN": return X509Name.GivenName;
                case "S": return X509Name.ST;
                default: return (DerObjectIdentifier)X509Name.DefaultLookup[name.ToLowerInvariant()];
            }
        }

        private static byte[] _Fixed(byte[] value, int size)
        {
            if (value.Length == size)
            {
                return value;
            }

            var result = new byte[size];
            Array.Copy(value, Math.Max(0, value.Length - size), result, Math.Max(0, size - value.Length), Math.Min(size, value.Length));
            return result;
        }
    }
}
