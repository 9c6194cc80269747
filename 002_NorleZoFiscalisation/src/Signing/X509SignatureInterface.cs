/*
 * Signs data with a private key and certificate taken either from a PFX stream or passed in
 * directly, building on the verify class that holds the certificate in SignCertificate. The PFX
 * constructor opens the store, picks an alias, and keeps that alias's certificate and key. The
 * sign methods then create a BouncyCastle signer for the certificate's own signature algorithm
 * unless one is named. Signatures come back as Base64URL by default or as plain Base64 on request,
 * and VerifySignature in the base class decodes them when given the matching flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Signing;

public class X509SignatureInterface : X509SignatureVerifyInterface, ISignatureInterface
{
    /// <summary>
    /// Set by either constructor, which assign a key or throw.
    /// </summary>
    protected AsymmetricKeyParameter PrivateKey;

    /// <summary>
    /// Creates the Signer Interface from Raw X509 Bytes 
    /// </summary>
    /// <param name="input">The PFX data stream</param>
    /// <param name="certificateAlias">The certificate alias to be used</param>
    /// <param name="password">An optional password. Pass string.Empty or null if no password</param>
    public X509SignatureInterface(Stream input, string certificateAlias, string password)
    {
        if (input == null)
            throw new ArgumentNullException(nameof(input));

        Pkcs12Store pfxStore;

        // The constructor takes ownership of the stream and disposes it once the store is read, so
        // callers must not reuse it.
        using (input)
        {
            // A null password is treated like string.Empty, meaning no password.
            pfxStore = new Pkcs12Store(input, (password ?? string.Empty).ToCharArray());
        }

        var certificateAliasFound = false;

        if (!string.IsNullOrEmpty(certificateAlias))
        {
            // Alias comparison is exact and case-sensitive; the loop only records whether a match
            // exists.
            foreach (string certName in pfxStore.Aliases)
            {
                if (certName == certificateAlias)
                {
                    certificateAliasFound = true;
                }
            }

            if (!certificateAliasFound)
            {
                throw new KeyNotFoundException("Certificate with alias '" + certificateAlias + "' not found.");
            }
        }
        else
        {
            // Without an alias, the first alias holding a private key is chosen; a PFX with only
            // certificate entries leaves it null and throws ArgumentNullException.
            certificateAlias = pfxStore.Aliases.Cast<string>().FirstOrDefault(alias => pfxStore.IsKeyEntry(alias));

            if (string.IsNullOrEmpty(certificateAlias))
            {
                throw new ArgumentNullException(nameof(certificateAlias));
            }
        }

        SignCertificate = pfxStore.GetCertificate(certificateAlias).Certificate;
        PrivateKey = pfxStore.GetKey(certificateAlias).Key;
    }

    public X509SignatureInterface(X509Certificate certificate, AsymmetricKeyParameter privateKey)
    {
        SignCertificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        PrivateKey = privateKey ?? throw new ArgumentNullException(nameof(privateKey));
    }

    public string SignData(byte[] data, bool useBase64Encoding = false, string signerAlgorithm = null)
    {
        var privateKey = PrivateKey;

        // With no algorithm given, the certificate's own signature algorithm name is used; for
        // example, SHA256WITHRSA makes the signer hash with SHA-256 and sign with RSA, so the
        // private key must fit that algorithm.
        var signer = SignerUtilities.GetSigner(signerAlgorithm ?? SignCertificate.SigAlgName);
        signer.Init(true, privateKey);

        signer.BlockUpdate(data, 0, data.Length);
        // Plain Base64 keeps '+', '/' and padding; the default form comes from the
        // ToBase64UrlString extension.
        return useBase64Encoding ? Convert.ToBase64String(signer.GenerateSignature()) : signer.GenerateSignature().ToBase64UrlString();
    }

    public string SignData(string data, bool useBase64Encoding = false, string signerAlgorithm = null)
    {
        return SignData(Encoding.UTF8.GetBytes(data), useBase64Encoding, signerAlgorithm);
    }

    /// <summary>
    /// Gives the same result as SignData(data) with default arguments: the certificate's algorithm
    /// and Base64URL output.
    /// </summary>
    public string SignDataPublic(byte[] data)
    {
        // Signs using the private key that belongs to the certificate, with the certificate's
        // algorithm.
        var privateKey = PrivateKey;

        var signer = SignerUtilities.GetSigner(SignCertificate.SigAlgName);
        signer.Init(true, privateKey);

        signer.BlockUpdate(data, 0, data.Length);
        return signer.GenerateSignature().ToBase64UrlString();
    }

    public string SignDataPublic(string data)
    {
        return SignDataPublic(Encoding.UTF8.GetBytes(data));
    }

    public string GetPublicKeyAsPem()
    {
        return GetPublicKeyAsPem(SignCertificate);
    }

    /// <summary>
    /// PemWriter writes the whole certificate as a CERTIFICATE block, not a bare public key, so
    /// X509CertificateParser can load the result directly.
    /// </summary>
    public static string GetPublicKeyAsPem(X509Certificate x509Certificate)
    {
        if (x509Certificate == null)
            throw new ArgumentNullException(nameof(x509Certificate));

        var sb = new StringBuilder();
        var pemWriter = new PemWriter(new StringWriter(sb));
        pemWriter.WriteObject(x509Certificate);
        return sb.ToString();
    }
}
