using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorleZo.Fiscalisation.Signing;

/// <summary>
/// Produces the exact text that is signed and verified, so any change to these settings invalidates
/// existing signatures.
/// </summary>
public static class SecuredFieldsService
{
    /// <summary>
    /// Canonicalizes SecuredFields into a deterministic JSON-format string suitable for signing.
    /// Only fields with non-null, non-default values will be included.
    /// Date values will be converted to UTC ('Z').
    /// Keys will be sorted alphabetically.
    /// </summary>
    /// <param name="securedFields">Input SecuredFields</param>
    /// <returns>Deterministic string for signing</returns>
    public static string GetCanonicalSecuredFieldsString(Configuration.SecuredFields securedFields)
    {

        // Defaults are dropped as well as nulls, so 0, false and an unset date are left out just
        // like missing fields.
        var settings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Culture = CultureInfo.InvariantCulture,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            FloatFormatHandling = FloatFormatHandling.String
        };

        var json = JsonConvert.SerializeObject(securedFields, settings);

        // SerializeObject of a null object yields "null", not null, so this branch is not the path
        // a null input takes.
        if (json == null)
            return "";

        // Parse into JToken for manipulation
        var token = JToken.Parse(json);
        var sortedToken = _SortToken(token);

        // Output canonical JSON string
        return sortedToken.ToString(Formatting.None);
    }

    /// <summary>
    /// Validates a signed SecuredFields against a certificate public key.
    /// </summary>
    public static bool ValidateSecuredFieldsSignature(Configuration.SecuredFields securedFields, string securedFieldsSignature, string secureFieldCertificatePem)
    {
        // The verifier rebuilds the canonical text from the fields, so the signer must have
        // produced that same string.
        var canonical = GetCanonicalSecuredFieldsString(securedFields);

        var certificateParser = new Org.BouncyCastle.X509.X509CertificateParser();
        // The PEM text is turned into UTF-8 bytes for the parser, which reads the certificate in
        // PEM form.
        var certificate = certificateParser.ReadCertificate(System.Text.Encoding.UTF8.GetBytes(secureFieldCertificatePem));
        var verifier = new X509SignatureVerifyInterface(certificate);
        // The signature is read as standard Base64, not the Base64Url used by default.
        return verifier.VerifySignature(canonical, securedFieldsSignature, true);
    }

    private static JToken _SortToken(JToken token)
    {
        if (token is JObject obj)
        {
            // Ordinal ordering is culture-independent; for example "B" sorts before "a" because
            // uppercase letters have lower code points.
            var sorted = new JObject(
                obj.Properties()
                    .OrderBy(p => p.Name, StringComparer.Ordinal)
                    .Select(p => new JProperty(p.Name, _SortToken(p.Value)))
            );
            return sorted;
        }
        if (token is JArray array)
        {
            // Array order is kept because it carries meaning; only the objects inside each element
            // are sorted.
            return new JArray(array.Select(_SortToken));
        }
        return token;
    }
}
