/*
 * Unit tests for the common library covering licence-claim lookup, RS256 JWT checking, password
 * encryption, certificate creation and WORM status parsing. Each test builds its inputs in place,
 * so no state is shared between tests. The licence tests hand-build JWTs with the B64 helper at
 * the end of the class.
 */
using System.Security;
using System.Security.Cryptography;
using System.Text;
using NorleZo.Common.Cryptography.X509Certificates;
using NorleZo.Common.Licensing;
using NorleZo.Common.Security;
using Xunit;

namespace NorleZo.Tests;

public class CommonTests
{
    [Fact]
    public void LicenceClaimIsRefusedWithoutTheIssuerKey()
    {
        // the issuer's public key is not shipped: a token can't be checked, so no licence is granted
        Assert.Null(ClientLicensing.GetClientLicenseClaim(Guid.NewGuid(), Guid.NewGuid(), ""));
        // A token with three dot-separated parts but undecodable content throws instead of
        // returning null.
        Assert.ThrowsAny<Exception>(() => ClientLicensing.GetClientLicenseClaim(Guid.NewGuid(), Guid.NewGuid(), "a.b.c"));
        Assert.Null(ClientLicensing.GetClientLicenseAccessLicenses(Guid.NewGuid(), Guid.NewGuid(), "a.b.c"));
    }

    [Fact]
    public void LicenceTokenSignatureAndExpiryAreChecked()
    {
        // A fresh key pair stands in for the issuer, and only its public XML (false excludes
        // private parameters) is passed to the validator.
        using var rsa = RSA.Create(2048);
        var key = rsa.ToXmlString(false);
        string Token(string payload)
        {
            var head = B64("{\"alg\":\"RS256\",\"typ\":\"JWT\"}") + "." + B64(payload);
            // The signature covers the exact "header.payload" text and is base64url-encoded like
            // the other parts.
            return head + "." + Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(head), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        var exp = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
        var valid = Token($"{{\"exp\":{exp}}}");
        ClientLicensing.ValidateJwtToken(valid, key);

        var parts = valid.Split('.');
        // The payload changes while the original signature stays, so the signature check must fail
        // even though exp still lies in the future.
        var tampered = parts[0] + "." + B64($"{{\"exp\":{exp + 1}}}") + "." + parts[2];
        Assert.Throws<SecurityException>(() => ClientLicensing.ValidateJwtToken(tampered, key));

        // This token is correctly signed, so a rejection here comes from the expiry check alone.
        var expired = Token($"{{\"exp\":{DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds()}}}");
        Assert.Throws<SecurityException>(() => ClientLicensing.ValidateJwtToken(expired, key));
    }

    [Fact]
    public void EncryptedPasswordRoundTripsAndPlainOneIsRecognised()
    {
        var encrypted = PasswordEncryption.EncryptString("tse-pin-1234", "PW$-client", "salt");
        Assert.True(PasswordEncryption.IsEncryptedPasswordString(encrypted));
        Assert.DoesNotContain("tse-pin-1234", encrypted);
        Assert.Equal("tse-pin-1234", PasswordEncryption.DecryptPasswordString(encrypted, "PW$-client", "salt"));
        // Decrypting with a different password must fail with a cryptographic error, not return
        // wrong plaintext.
        Assert.ThrowsAny<CryptographicException>(() => PasswordEncryption.DecryptPasswordString(encrypted, "PW$-other", "salt"));

        Assert.False(PasswordEncryption.IsEncryptedPasswordString("tse-pin-1234"));
        Assert.False(PasswordEncryption.IsEncryptedPasswordString(""));
    }

    [Fact]
    public void CertificateSignedByAChainCertificateIsNoCa()
    {
        var (rootKey, terminalKey) = (X509CertificateGenerator.GenerateRsaKeyPair(1024), X509CertificateGenerator.GenerateRsaKeyPair(1024));
        var (from, to) = (DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
        var root = X509CertificateGenerator.CreateCertificateEntry(rootKey.Public, rootKey.Private, "Root", "AT", "Wien", "Wien", "Org", from, to, "Root").Certificate;
        // Passing root as the last argument makes it the issuer, and rootKey.Private signs the
        // terminal certificate.
        var terminal = X509CertificateGenerator.CreateCertificateEntry(terminalKey.Public, rootKey.Private, "Terminal", "AT", "Wien", "Wien", "Org", from, to, "TerminalCert", root).Certificate;

        // GetBasicConstraints returns -1 for a non-CA certificate and a path-length value of zero
        // or more for a CA.
        Assert.True(root.GetBasicConstraints() >= 0);
        Assert.Equal(-1, terminal.GetBasicConstraints());
        Assert.False(terminal.GetKeyUsage()[5]); // keyCertSign
    }

    [Fact]
    public void WormStatusReportsMoreThan4GiBOfRemainingSpace()
    {
        var info = new byte[512];
        info[20] = 0x01; // WormSize 0x01000000 blocks (8 GiB), none used
        var status = new NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.Status.WormStatus(info);

        // 8 GiB is above uint.MaxValue (about 4 GiB), so this passes only if the remaining space
        // is not cut to 32 bits.
        Assert.Equal(8UL * 1024 * 1024 * 1024, status.RemainingSpaceInBytes);
    }

    /// <summary>
    /// Base64url without padding, as JWT segments require: '=' is removed, and '+' and '/' become
    /// '-' and '_'.
    /// </summary>
    private static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
