/*
 * Declares smart card operations: reading the certificate and its serial in decimal or hex,
 * signing a SHA-256 hash with a PIN, verifying a signature, and reading a CIN.
 */
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public interface ISmartCard
    {
        string readCertificateSerialDecimal();

        string readCertificateSerialHex();

        X509Certificate2 readCertificate();

        void prepareSignature();

        byte[] sign(string pin, byte[] SHA256HASH);

        byte[] signWithoutSelection(string pin, byte[] SHA256HASH);

        bool verify(byte[] signature, byte[] signedData);

        string readCIN();
    }
}
