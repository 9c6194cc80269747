/*
 * Loads certificates and private keys from a Base64 PKCS#12 (PFX) blob, either as BouncyCastle
 * objects or as a .NET X509Certificate2, and checks a PEM certificate chain against a root. The
 * three-argument PFX methods don't take the PFX password directly: they decrypt the stored
 * encrypted secret with the caller's password, and that result opens the PFX. They find the
 * key-bearing alias by scanning the store for the first key entry, then read both the key and the
 * certificate or chain under that alias. ExtractCertificateChainFromPfx and VerifyCertificateChain
 * work as a pair: the first returns leaf, intermediate and root PEM strings, and the second
 * rebuilds a path from those strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using NorleZo.Common;
using NorleZo.Common.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace NorleZo.Fiscalisation.Signing
{
  /// <summary>
  /// Holds one stored certificate: the Base64 blob, the encrypted secret that unlocks it, and its
  /// format, which selects a branch in GetCertificateChain.
  /// </summary>
  public class Certificate
  {
    /// <summary>
    /// Base64 text of the certificate, read as a PFX by the PFX methods and as a single DER
    /// certificate by GetCertificate.
    /// </summary>
    public String CertificatePfx { get; set; }
    /// <summary>
    /// Encrypted form of the PFX password; decrypting it with the caller-supplied
    /// privateKeyPassword gives the password that opens the PFX.
    /// </summary>
    public String PrivateKeySecretEncrypted { get; set; }
    public CertificateFormat CertificateFormat { get; set; }
    public bool OnlyPublicKey { get; set; }

    public static X509CertificateEntry GetX509CertificateEntryFromDer(Stream certificateStream)
    {
      return new X509CertificateEntry(GetX509CertificateFromDer(certificateStream));
    }

    /// <summary>
    /// Reads one certificate from the stream with BouncyCastle's parser; a null stream throws
    /// before any parsing.
    /// </summary>
    public static X509Certificate GetX509CertificateFromDer(Stream certificateStream)
    {
      if (certificateStream == null)
      {
        throw new ArgumentNullException("certificateStream");
      }

      X509CertificateParser parser = new X509CertificateParser();

      return parser.ReadCertificate(certificateStream);
    }

    public static X509CertificateEntry GetX509CertificateEntryFromPfx(string certificatePfx, string privateKeySecretEncrypted, string privateKeyPassword, out AsymmetricKeyEntry privateKey, string certificateAlias = null)
    {
      // Empty strings are rejected the same as null, so all three values must be non-empty before
      // the store is opened.
      if (String.IsNullOrEmpty(certificatePfx))
      {
        throw new ArgumentNullException("certificatePfx");
      }

      if (String.IsNullOrEmpty(privateKeySecretEncrypted))
      {
        throw new ArgumentNullException("privateKeySecretEncrypted");
      }

      if (String.IsNullOrEmpty(privateKeyPassword))
      {
        throw new ArgumentNullException("privateKeyPassword");
      }

      Pkcs12Store pkcs12Store = _getPkcs12Store(certificatePfx, privateKeySecretEncrypted, privateKeyPassword);
      
      string alias = "";

      // Takes the first alias that holds a private key, in the store's enumeration order; aliases
      // holding only certificates are passed over.
      foreach (string aliasKey in pkcs12Store.Aliases)
      {
        if (pkcs12Store.IsKeyEntry(aliasKey))
        {
          alias = aliasKey;
          break;
        }
      }

      // The key and the certificate are read under the same alias, so the returned certificate is
      // the one paired with privateKey.
      privateKey = pkcs12Store.GetKey(alias);
      return pkcs12Store.GetCertificate(alias);
    }

    public static X509CertificateEntry[] GetX509CertificateChainFromPfx(string certificatePfx, string privateKeySecretEncrypted, string privateKeyPassword, out AsymmetricKeyEntry privateKey)
    {
      if (String.IsNullOrEmpty(certificatePfx))
      {
        throw new ArgumentNullException("certificatePfx");
      }

      if (String.IsNullOrEmpty(privateKeySecretEncrypted))
      {
        throw new ArgumentNullException("privateKeySecretEncrypted");
      }

      if (String.IsNullOrEmpty(privateKeyPassword))
      {
        throw new ArgumentNullException("privateKeyPassword");
      }

      Pkcs12Store pkcs12Store = _getPkcs12Store(certificatePfx, privateKeySecretEncrypted, privateKeyPassword);

      string alias = "";

      // Same key-alias search as GetX509CertificateEntryFromPfx, but the whole chain for that
      // alias is returned instead of one certificate.
      foreach (string aliasKey in pkcs12Store.Aliases)
      {
        if (pkcs12Store.IsKeyEntry(aliasKey))
        {
          alias = aliasKey;
          break;
        }
      }

      privateKey = pkcs12Store.GetKey(alias);

      return pkcs12Store.GetCertificateChain(alias);
    }

    public X509CertificateEntry[] GetCertificateChain(string privateKeyPassword, out AsymmetricKeyEntry privateKey)
    {
      if (String.IsNullOrEmpty(privateKeyPassword))
      {
        throw new ArgumentNullException("privateKeyPassword");
      }

      // Only PFX is handled; any other CertificateFormat value throws FormatException before
      // privateKey is assigned.
      switch (CertificateFormat)
      {
        case CertificateFormat.PFX:
          return GetX509CertificateChainFromPfx(this.CertificatePfx, this.PrivateKeySecretEncrypted, privateKeyPassword, out privateKey);
        default:
          throw new FormatException("Certificate format not supported when reading certificate chain.");
      }
    }

    public static X509Certificate2 GetX509Certificate2(string certificatePfx, string privateKeySecretEncrypted, string privateKeyPassword)
    {
      if (String.IsNullOrEmpty(certificatePfx))
      {
        throw new ArgumentNullException("certificatePfx");
      }

      if (String.IsNullOrEmpty(privateKeySecretEncrypted))
      {
        throw new ArgumentNullException("privateKeySecretEncrypted");
      }

      if (String.IsNullOrEmpty(privateKeyPassword))
      {
        throw new ArgumentNullException("privateKeyPassword");
      }

      // The decrypted value is the real PFX password; the caller's password only unlocks the
      // stored secret.
      string privateKeyPasswordDecrypted = PasswordEncryption.DecryptPasswordString(privateKeySecretEncrypted, privateKeyPassword, "");
      byte[] pfxBytes = Convert.FromBase64String(certificatePfx);

      // Exportable lets the private key be exported from the returned certificate, and
      // PersistKeySet keeps the imported key in the key store after the certificate object is
      // disposed.
      return new X509Certificate2(pfxBytes, privateKeyPasswordDecrypted, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
    }

    public X509Certificate2 GetCertificate2(string privateKeyPassword)
    {
      if (String.IsNullOrEmpty(privateKeyPassword))
      {
        throw new ArgumentNullException("privateKeyPassword");
      }

      return GetX509Certificate2(this.CertificatePfx, this.PrivateKeySecretEncrypted, privateKeyPassword);
    }

    /// <summary>
    /// Unlike the other PFX methods, password here opens the PFX directly and is not decrypted
    /// first.
    /// </summary>
    public static (string leadCert, List<string> intermediateCerts, string rootCert) ExtractCertificateChainFromPfx(string pfxBase64, string password)
    {
      var pfxBytes = Convert.FromBase64String(pfxBase64);
      using var pfxStream = new MemoryStream(pfxBytes);

      var store = new Pkcs12Store(pfxStream, password.ToCharArray());
      // First throws InvalidOperationException when no alias in the store holds a key.
      var alias = store.Aliases.Cast<string>().First(store.IsKeyEntry);

      var chain = store.GetCertificateChain(alias);
      // A one-certificate chain is rejected, because the leaf and the root would be the same
      // entry.
      if (chain.Length < 2)
        throw new Exception("Certificate do not contain a root certificate");

      string leafCert = _ConvertCertToPem(chain[0].Certificate);
      string rootCert = _ConvertCertToPem(chain[chain.Length - 1].Certificate);

      // The middle of the chain is taken by position: for a chain of 4, Skip(1).Take(2) yields
      // chain[1] and chain[2]; for a chain of 2, Take(0) yields an empty list.
      var intermediateCerts = chain
          .Skip(1)                        // skip chain[0] which is the leaf certificate
          .Take(chain.Length - 2)         // take (chainlength - 2) which will leave out the last which is the root cert
          .Select(x => _ConvertCertToPem(x.Certificate))
          .ToList();
      return (leafCert, intermediateCerts, rootCert);
    }

    public static bool VerifyCertificateChain(string leafCertificatePem, List<string> intermediateCertificatePems, string rootCaPem)
    {
      var parser = new X509CertificateParser();

      // Parsing happens before the try block, so parse errors propagate to the caller instead of
      // becoming false.
      var leafCert = parser.ReadCertificate(System.Text.Encoding.UTF8.GetBytes(leafCertificatePem));
      var rootCert = parser.ReadCertificate(System.Text.Encoding.UTF8.GetBytes(rootCaPem));
      var intermediateCerts = new List<Org.BouncyCastle.X509.X509Certificate>();
      if (intermediateCertificatePems is not null)
        foreach (var intermediatePem in intermediateCertificatePems)
          intermediateCerts.Add(parser.ReadCertificate(System.Text.Encoding.UTF8.GetBytes(intermediatePem)));

      // The root is the only trust anchor, so a path counts only if it ends at this certificate.
      var trustAnchors = new Org.BouncyCastle.Utilities.Collections.HashSet { new Org.BouncyCastle.Pkix.TrustAnchor(rootCert, null) };
      var allCerts = new List<Org.BouncyCastle.X509.X509Certificate> { leafCert };
      allCerts.AddRange(intermediateCerts);
      allCerts.Add(rootCert);

      // All certificates go into one collection store, which the builder searches for each
      // certificate's issuer.
      var store = Org.BouncyCastle.X509.Store.X509StoreFactory.Create(
          "Certificate/Collection",
          new Org.BouncyCastle.X509.Store.X509CollectionStoreParameters(allCerts)
      );

      var pathBuilder = new Org.BouncyCastle.Pkix.PkixCertPathBuilder();

      // The selector makes the leaf the target, so the builder must find a path from the leaf up
      // to the anchor.
      var selector = new Org.BouncyCastle.X509.Store.X509CertStoreSelector
      {
        Certificate = leafCert
      };

      var parameters = new Org.BouncyCastle.Pkix.PkixBuilderParameters(trustAnchors, selector);
      parameters.AddStore(store);
      parameters.IsRevocationEnabled = false; // Disable revocation checking (CRL/OCSP)

      // Allow flexible chain construction → avoids strict path validation failures
      parameters.IsExplicitPolicyRequired = false;
      parameters.IsAnyPolicyInhibited = false;
      parameters.IsPolicyMappingInhibited = false;
      // With qualifier rejection on, a certificate whose critical policy extension carries policy
      // qualifiers fails the build, even though the other policy checks are relaxed.
      parameters.IsPolicyQualifiersRejected = true;

      // Any exception from Build, such as no path being found or a signature check failing,
      // becomes false; the built path itself is discarded.
      try
      {
        pathBuilder.Build(parameters);
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Produces one PEM block per certificate; ExtractCertificateChainFromPfx returns these strings
    /// and VerifyCertificateChain parses them back.
    /// </summary>
    private static string _ConvertCertToPem(X509Certificate cert)
    {
      using (var stringWriter = new StringWriter())
      {
        var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(stringWriter);
        pemWriter.WriteObject(cert); // writes BEGIN CERTIFICATE + base64 + END CERTIFICATE
        pemWriter.Writer.Flush(); // ensure all data is written before reading
        return stringWriter.ToString();
      }
    }

    private static Pkcs12Store _getPkcs12Store(string certificatePfx, string privateKeySecretEncrypted, string privateKeyPassword)
    {
      // The stream is disposed when the method returns, so callers must use only the returned
      // store and never the stream.
      using (var pfxMemoryStream = certificatePfx.GetMemoryStreamFromBase64())
      {
        return new Pkcs12Store(
            pfxMemoryStream,
            PasswordEncryption.DecryptPasswordString(privateKeySecretEncrypted, privateKeyPassword, "").ToCharArray()
        );
      }
    }

    /// <summary>
    /// Reads CertificatePfx as one DER certificate, not as a PFX, so no password is involved.
    /// </summary>
    public X509Certificate GetCertificate()
    {
      return GetX509CertificateFromDer(CertificatePfx.GetMemoryStreamFromBase64());
    }
  }
}
