/*
 * Verifies signatures against the public key of a held certificate, and serves as the base that
 * X509SignatureInterface fills with its signing certificate. The signer algorithm defaults to the
 * certificate's own, mirroring the signing side.
 */
using System;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Signing;

public class X509SignatureVerifyInterface : ISignatureVerifyInterface
{
    protected X509Certificate SignCertificate;

    /// <summary>
    /// Leaves SignCertificate null; every member dereferences it, so a derived constructor must set
    /// it before use.
    /// </summary>
    public X509SignatureVerifyInterface() { }

    public X509SignatureVerifyInterface(X509Certificate signCertificate)
    {
        SignCertificate = signCertificate ?? throw new ArgumentNullException(nameof(signCertificate));
    }

    /// <summary>
    /// The serial number in hexadecimal; for example, 4096 gives 1000.
    /// </summary>
    public string CertificateSerial => SignCertificate.SerialNumber.ToString(16);

    public X509Certificate Certificate => SignCertificate;

    public bool VerifySignature(byte[] data, string signature, bool useBase64Encoding = false, string signerAlgorithm = null)
    {
        var publicKey = SignCertificate.GetPublicKey();

        var signer = SignerUtilities.GetSigner(signerAlgorithm ?? SignCertificate.SigAlgName);
        signer.Init(false, publicKey);

        signer.BlockUpdate(data, 0, data.Length);
        // The flag must match the one used when signing: false decodes Base64URL and true plain
        // Base64, so a signature made with the other encoding will not decode as expected.
        return signer.VerifySignature(useBase64Encoding ? Convert.FromBase64String(signature) : signature.FromBase64UrlString());
    }

    public bool VerifySignature(string data, string signature, bool useBase64Encoding = false, string signerAlgorithm = null)
    {
        return VerifySignature(System.Text.Encoding.UTF8.GetBytes(data), signature, useBase64Encoding, signerAlgorithm);
    }
}
