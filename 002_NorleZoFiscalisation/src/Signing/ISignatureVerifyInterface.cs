/*
 * Exposes the serial of the certificate and checks a signature against byte or string data, with
 * the same encoding and algorithm options as SignData.
 */
namespace NorleZo.Fiscalisation.Signing
{
    /// <summary>
    /// Verifies signatures made with a certificate.
    /// </summary>
    public interface ISignatureVerifyInterface
    {
        string CertificateSerial { get; }

        bool VerifySignature(byte[] data, string signature, bool useBase64Encoding = false, string signerAlgorithm = null);

        bool VerifySignature(string data, string signature, bool useBase64Encoding = false, string signerAlgorithm = null);
    }
}
