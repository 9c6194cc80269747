// Part of the stand-in for the Austrian RKSV signature services: one account's key and certificate.
using System.Collections.Concurrent;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SignatureDevicesAustria;

public class KeyStore
{
    private readonly ConcurrentDictionary<string, SigningKey> _keys = new();

    public SigningKey Get(string account, string issuer) => _keys.GetOrAdd(account, a => new SigningKey(a, issuer));
}

public class SigningKey
{
    private readonly ECDsa _key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    private readonly X509Certificate2 _certificate;
    private string _credentials;

    public SigningKey(string account, string issuer)
    {
        Issuer = issuer;
        var request = new CertificateRequest($"CN=RKSV {account}, O=Stand-in", _key, HashAlgorithmName.SHA256);
        var serial = RandomNumberGenerator.GetBytes(8);
        serial[0] &= 0x7F;
        // The certificate is signed with the account's own key under a made-up CA name, so no
        // chain comes with it and Zertifizierungsstellen stays empty; the real services issue
        // certificates from their certification authority.
        _certificate = request.Create(new X500DistinguishedName($"CN=Stand-in {issuer} CA"), X509SignatureGenerator.CreateForECDsa(_key),
            DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5), serial);
    }

    public string Issuer { get; }

    public string SerialHex => _certificate.SerialNumber.TrimStart('0').ToLowerInvariant();

    public string SerialDecimal => BigInteger.Parse("0" + _certificate.SerialNumber, System.Globalization.NumberStyles.HexNumber).ToString();

    /// <summary>The first credentials used with an account are its credentials from then on.</summary>
    public bool Authorize(string credentials)
    {
        if (string.IsNullOrEmpty(credentials))
            return false;
        lock (this)
        {
            _credentials ??= credentials;
            return _credentials == credentials;
        }
    }

    /// <summary>Compact JWS (ES256) over the payload.</summary>
    public string SignJws(string payload)
    {
        var signingInput = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"ES256\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(payload));
        var signature = _key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
        return signingInput + "." + Base64Url(signature);
    }

    public object CertificateResponse() => new Dictionary<string, object>
    {
        ["Signaturzertifikat"] = Convert.ToBase64String(_certificate.RawData),
        ["Zertifizierungsstellen"] = new string[0],
        ["Zertifikatsseriennummer"] = SerialDecimal,
        ["ZertifikatsseriennummerHex"] = SerialHex,
        ["algo"] = "SHA256withECDSA"
    };

    public object PrimeSignCertificate() => new Dictionary<string, object>
    {
        ["SubjectDN"] = _certificate.Subject,
        ["IssuerDN"] = _certificate.Issuer,
        ["SerialNumber"] = SerialDecimal,
        ["SerialNumberHex"] = SerialHex,
        ["NotBefore"] = (ulong)_certificate.NotBefore.ToUniversalTime().Subtract(DateTime.UnixEpoch).TotalSeconds,
        ["NotAfter"] = (ulong)_certificate.NotAfter.ToUniversalTime().Subtract(DateTime.UnixEpoch).TotalSeconds
    };

    public string CertificatePem() => _certificate.ExportCertificatePem() + "\n";

    private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
