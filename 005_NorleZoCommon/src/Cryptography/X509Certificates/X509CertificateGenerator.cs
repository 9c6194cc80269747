/*
 * Builds RSA key pairs, X.509 v3 certificates and password-protected PKCS#12 stores with
 * BouncyCastle. A caller generates a key pair and passes its public and private halves to
 * CreateCertificateEntry. That method makes either a self-signed certificate or one issued under a
 * given chain certificate. CreateCertificate then packs the private key entry and the certificate
 * chain into a Base64 PFX string, and GetCertificateEntryFromPfx reads the key and certificate for
 * an alias back out of such a string. The static SignatureAlgorithm field is shared, writable
 * state that is used whenever no algorithm is passed.
 */
using System.Collections;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace NorleZo.Common.Cryptography.X509Certificates
{
	public class X509CertificateGenerator
	{
		#region Fields

		/// <summary>
		/// Default signature algorithm for CreateCertificateEntry; it is public, static and not
		/// readonly, so a change here affects every later call in the process.
		/// </summary>
		public static string SignatureAlgorithm = "SHA512WITHRSA";

		#endregion Fields

		#region Methods

		public static AsymmetricCipherKeyPair CreateNewAsymmetricCipherKeyPair(int keySize)
		{
			if (!keySize.In(1024, 2048, 4096))
			{
				throw new ArgumentOutOfRangeException(nameof(keySize), "Key size must be 1024, 2048 or 4096");
			}

			return GenerateRsaKeyPair(keySize, new SecureRandom());
		}

		public static AsymmetricKeyEntry GetAsymmetricPrivateKeyEntry(AsymmetricCipherKeyPair keyPair)
		{
			// Holds only the private key; the public half travels in the certificates of the
			// chain.
			return new AsymmetricKeyEntry(keyPair.Private);
		}

		public static string CreateCertificate(string alias, AsymmetricKeyEntry privateKeyEntry, string password, params X509CertificateEntry[] chain)
		{
			if (privateKeyEntry == null) { throw new ArgumentNullException(nameof(privateKeyEntry)); }

			if (string.IsNullOrEmpty(alias)) { throw new ArgumentNullException(nameof(alias)); }

			if (string.IsNullOrEmpty(password)) { throw new ArgumentNullException(nameof(password)); }

			if (chain == null) { throw new ArgumentNullException(nameof(chain)); }

			// The key entry is stored together with this chain, so an empty array is refused
			// before any store is built.
			if (chain.Length == 0) { throw new ArgumentOutOfRangeException(nameof(chain), "You must provide at least one certificate in chain."); }

			var store = new Pkcs12StoreBuilder().Build();
			store.SetKeyEntry(alias, privateKeyEntry, chain);

			using (var ms = new MemoryStream())
			{
				// The same password protects the whole store, and a fresh SecureRandom supplies
				// the randomness for this save.
				store.Save(ms, password.ToCharArray(), new SecureRandom());

				// ToArray returns only the written data, without unused internal buffer bytes.
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		public static X509CertificateEntry? GetCertificateEntryFromPfx(string pfx, string alias, string password, out AsymmetricKeyEntry privateKeyEntry)
		{
			if (string.IsNullOrEmpty(pfx)) { throw new ArgumentNullException(nameof(pfx)); }

			if (string.IsNullOrEmpty(alias)) { throw new ArgumentNullException(nameof(alias)); }

			if (string.IsNullOrEmpty(password)) { throw new ArgumentNullException(nameof(password)); }

			// The input is expected to be Base64 text such as CreateCertificate returns; text that
			// is not valid Base64 throws FormatException before the store is read.
			using (var stream = new MemoryStream(Convert.FromBase64String(pfx)))
			{
				var store = new Pkcs12Store(stream, password.ToCharArray());
				// An alias that is absent from the store gives null here and in the returned
				// certificate rather than an exception.
				privateKeyEntry = store.GetKey(alias);
				return store.GetCertificate(alias);
			}
		}

		public static X509CertificateEntry CreateCertificateEntry(AsymmetricKeyParameter publicKey, AsymmetricKeyParameter privateKey, string commonName, string countryCode, string stateOrProvinceName, string localityName, string organization, DateTime startDateTime, DateTime endDateTime, string friendlyName, X509Certificate? chainCertificate = null, string? signatureAlgorithm = null)
		{
			if (publicKey == null) { throw new ArgumentNullException(nameof(publicKey)); }

			if (privateKey == null) { throw new ArgumentNullException(nameof(privateKey)); }

			if (string.IsNullOrEmpty(commonName)) { throw new ArgumentNullException(nameof(commonName)); }

			if (string.IsNullOrEmpty(countryCode)) { throw new ArgumentNullException(nameof(countryCode)); }

			if (string.IsNullOrEmpty(stateOrProvinceName)) { throw new ArgumentNullException(nameof(stateOrProvinceName)); }

			if (string.IsNullOrEmpty(localityName)) { throw new ArgumentNullException(nameof(localityName)); }

			if (string.IsNullOrEmpty(organization)) { throw new ArgumentNullException(nameof(organization)); }

			var certificateGenerator = new X509V3CertificateGenerator();

			//The Certificate Issuer
			var attributes = new Hashtable();
			attributes[X509Name.CN] = commonName;
			attributes[X509Name.C] = countryCode;
			attributes[X509Name.ST] = stateOrProvinceName;
			attributes[X509Name.L] = localityName;
			attributes[X509Name.O] = organization;

			// ord fixes the order of the name parts as CN, C, ST, L, O, since the Hashtable alone
			// keeps no order.
			var ord = new ArrayList();
			ord.Add(X509Name.CN);
			ord.Add(X509Name.C);
			ord.Add(X509Name.ST);
			ord.Add(X509Name.L);
			ord.Add(X509Name.O);

			var random = new SecureRandom();
			// The serial is random between 1 and long.MaxValue, so it is always positive and fits
			// in 8 bytes.
			var serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(long.MaxValue), random);
			certificateGenerator.SetSerialNumber(serialNumber);

			// With a chain certificate the issuer is that certificate's subject, which links the
			// new certificate to its signer; without one, issuer and subject are the same name,
			// making the certificate self-signed.
			if (chainCertificate != null)
			{
				certificateGenerator.SetIssuerDN(PrincipalUtilities.GetSubjectX509Principal(chainCertificate));
			}
			else
			{
				certificateGenerator.SetIssuerDN(new X509Name(ord, attributes));
			}

			certificateGenerator.SetNotBefore(startDateTime);
			certificateGenerator.SetNotAfter(endDateTime);
			certificateGenerator.SetSubjectDN(new X509Name(ord, attributes));
			certificateGenerator.SetPublicKey(publicKey);
			// A null or empty argument falls back to the shared SignatureAlgorithm field.
			certificateGenerator.SetSignatureAlgorithm(!string.IsNullOrEmpty(signatureAlgorithm) ? signatureAlgorithm : SignatureAlgorithm);

			#region Extensions

			// Only a self-signed certificate is marked critical CA=true; one signed by a chain
			// certificate is an end-entity certificate.
			certificateGenerator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(chainCertificate == null));

			// Both self-signed and chained certificates get this same list of extended key usages.
			KeyPurposeID[] usages = [
					KeyPurposeID.IdKPServerAuth,
					KeyPurposeID.IdKPClientAuth,
					KeyPurposeID.IdKPCodeSigning,
					KeyPurposeID.IdKPIpsecEndSystem,
					KeyPurposeID.IdKPIpsecTunnel,
					KeyPurposeID.IdKPIpsecUser,
					KeyPurposeID.IdKPOcspSigning,
					KeyPurposeID.IdKPTimeStamping
				];

			// DigitalSignature(128) | KeyCertSign(4) | CrlSign(2) = 134; an end-entity certificate
			// signs no certificates or CRLs and gets DigitalSignature only.
			const int basicKeyUsage = KeyUsage.DigitalSignature | KeyUsage.KeyCertSign | KeyUsage.CrlSign; //134

			certificateGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(chainCertificate == null ? basicKeyUsage : KeyUsage.DigitalSignature));
			certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(usages));

			if (chainCertificate != null)
			{
				// Key identifiers are added only for chained certificates, tying the subject key
				// to this certificate and the authority key to the chain certificate.
				certificateGenerator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new Org.BouncyCastle.X509.Extension.SubjectKeyIdentifierStructure(publicKey));
				certificateGenerator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new Org.BouncyCastle.X509.Extension.AuthorityKeyIdentifierStructure(chainCertificate));
			}

			#endregion Extensions

			// privateKey signs the certificate; for a chained certificate it must belong to the
			// chain certificate, because Verify below checks against the chain certificate's
			// public key.
			var certificate = certificateGenerator.Generate(privateKey);

			// Throws if the current UTC time lies outside startDateTime to endDateTime, so a
			// certificate whose start date is in the future cannot be created.
			certificate.CheckValidity(DateTime.UtcNow);

			if (chainCertificate != null)
			{
				certificate.Verify(chainCertificate.GetPublicKey());
			}
			else
			{
				certificate.Verify(publicKey);
			}

			IDictionary attrs = new Hashtable();

			// Only null omits the attribute; an empty friendlyName still becomes a friendly-name
			// entry.
			if (friendlyName != null)
			{
				attrs.Add(PkcsObjectIdentifiers.Pkcs9AtFriendlyName.Id, new DerBmpString(friendlyName));
			}

			return new X509CertificateEntry(certificate, attrs);
		}

		public static AsymmetricCipherKeyPair GenerateRsaKeyPair(int keySize, SecureRandom? secureRandom = null)
		{
			if (!keySize.In(1024, 2048, 4096))
			{
				throw new ArgumentOutOfRangeException(nameof(keySize), "Keysize must be 1024, 2048 or 4096");
			}

			secureRandom ??= new SecureRandom();

			KeyGenerationParameters? keyGenerationParameters = new KeyGenerationParameters(secureRandom, keySize);
			RsaKeyPairGenerator? keyPairGenerator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			keyPairGenerator.Init(keyGenerationParameters);
			return keyPairGenerator.GenerateKeyPair();
		}

		#endregion Methods
	}
}
