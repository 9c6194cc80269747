// Stands in for the vendor's fiscal cloud: the signing certificates it hands to the clients (configuration/certificate/{id}).
// The real cloud keeps the certificates its customers obtained from their authorities; this one issues them from a
// certificate authority of its own (a key and self-signed certificate made when the process starts): per client and
// certificate name a new RSA key and a certificate naming the client's company, kept and served again on each download.
// For Lithuania it also stands in for the authority's security module and data signing certificates.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using NorleZo.Common.Security;

namespace FiscalCloud;

public class CertificateAuthority
{
    private readonly RSA _key = RSA.Create(2048);

    public CertificateAuthority()
    {
        var request = new CertificateRequest("CN=Fiscal cloud stand-in CA, O=Fiscal cloud stand-in", _key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        Certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        _securityModuleAuthority = new Lazy<X509Certificate2>(() => _IssueWithKey("CN=Fiscal cloud stand-in security module CA, O=Fiscal cloud stand-in", true));
        _dataSigning = new Lazy<X509Certificate2>(() => _IssueWithKey("CN=Fiscal cloud stand-in data signing, O=Fiscal cloud stand-in", false));
    }

    /// <summary>
    /// The authority's own certificate (with its key), the root of every certificate it issues.
    /// </summary>
    public X509Certificate2 Certificate { get; }

    /// <summary>
    /// A certificate for the terminal's company: RSA 2048, SHA-256 with RSA, valid for two years, for signing and
    /// TLS client authentication (the authorities' web services ask for it); the PFX holds key, certificate and
    /// the authority's certificate, opened with a password of its own.
    /// </summary>
    public IssuedCertificate Issue(Terminal terminal, string name)
    {
        var company = (string)terminal.FiscalClient?["CompanyName"] ?? terminal.UniqueClientId.ToString();
        var subject = new X500DistinguishedNameBuilder();
        subject.AddCommonName(string.IsNullOrEmpty(name) ? company : $"{company} ({name})");
        subject.AddOrganizationName(company);
        var taxNumber = _TaxNumber(terminal);
        if (!string.IsNullOrEmpty(taxNumber))
        {
            subject.Add("2.5.4.5", taxNumber);
        }

        using var key = RSA.Create(2048);
        var request = new CertificateRequest(subject.Build(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
        using var issued = _Issue(Certificate, request, false, 2);
        using var withKey = issued.CopyWithPrivateKey(key);

        var password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(18));
        var pfx = new X509Certificate2Collection { withKey, new X509Certificate2(Certificate.RawData) }.Export(X509ContentType.Pfx, password);
        return new IssuedCertificate
        {
            Name = name ?? "",
            Thumbprint = issued.Thumbprint,
            SerialNumber = issued.SerialNumber,
            Subject = issued.Subject,
            CertificatePfx = Convert.ToBase64String(pfx),
            // the PFX password travels encrypted with the secret the service opens it with
            PrivateKeySecretEncrypted = PasswordEncryption.EncryptString(password, FiscalCloudServer.ExternalCertificateKeySecret(terminal.UniqueClientId))
        };
    }

    /// <summary>
    /// Lithuania: the authority's certificate for the key pair a security module generated (its signing request),
    /// issued by <see cref="SecurityModuleAuthority"/>; PEM.
    /// </summary>
    public string IssueSecurityModule(byte[] signingRequest)
    {
        var request = Encoding.ASCII.GetString(signingRequest).StartsWith("-----BEGIN")
            ? CertificateRequest.LoadSigningRequestPem(Encoding.ASCII.GetString(signingRequest), HashAlgorithmName.SHA256, signerSignaturePadding: RSASignaturePadding.Pkcs1)
            : CertificateRequest.LoadSigningRequest(signingRequest, HashAlgorithmName.SHA256, signerSignaturePadding: RSASignaturePadding.Pkcs1);
        using var issued = _Issue(SecurityModuleAuthority, request, false, 5);
        return issued.ExportCertificatePem();
    }

    /// <summary>
    /// Lithuania: the intermediate authority of the security module certificates (issued by this authority).
    /// </summary>
    public X509Certificate2 SecurityModuleAuthority => _securityModuleAuthority.Value;

    /// <summary>
    /// Lithuania: the certificate of the authority's data signing key (issued by this authority).
    /// </summary>
    public X509Certificate2 DataSigning => _dataSigning.Value;

    private readonly Lazy<X509Certificate2> _securityModuleAuthority;

    private readonly Lazy<X509Certificate2> _dataSigning;

    private X509Certificate2 _IssueWithKey(string subject, bool ca)
    {
        using var key = RSA.Create(2048);
        using var issued = _Issue(Certificate, new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1), ca, ca ? 10 : 5);
        return issued.CopyWithPrivateKey(key);
    }

    private static X509Certificate2 _Issue(X509Certificate2 issuer, CertificateRequest request, bool ca, int years)
    {
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(ca, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(ca ? X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign
            : X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.KeyEncipherment, true));
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(issuer, true, false));
        var serial = RandomNumberGenerator.GetBytes(16);
        serial[0] &= 0x7F;
        var notBefore = DateTimeOffset.UtcNow.AddDays(-1);
        return request.Create(issuer, notBefore, notBefore.AddYears(years), serial);
    }

    /// <summary>
    /// The company's tax number as the client registered it (else its VAT number).
    /// </summary>
    private static string _TaxNumber(Terminal terminal)
    {
        var identifications = (terminal.FiscalClient?["CompanyIdentification"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
        string Of(string type) => identifications.Where(i => ((string)i["Type"])?.EndsWith(type) == true).Select(i => (string)i["Identification"]).FirstOrDefault();
        return Of("TaxNumber") ?? Of("VatNumber");
    }
}

public class IssuedCertificate
{
    /// <summary>
    /// Empty for the client's default certificate.
    /// </summary>
    public string Name { get; set; }

    public string Thumbprint { get; set; }

    public string SerialNumber { get; set; }

    public string Subject { get; set; }

    public string CertificatePfx { get; set; }

    public string PrivateKeySecretEncrypted { get; set; }
}
