/*
 * Derives a per-organisation secret for license JWTs and checks tokens against it. ValidateToken
 * must read the claim first, because the organisation id inside it selects the secret that becomes
 * the symmetric signing key.
 */
using NorleZo.Cloud.Shared.Entities;
using NorleZo.Common.Licensing;
using System;

namespace NorleZo.Cloud.Shared
{
    public static class LicenseTokenSecret
    {
        public static string GenerateLicenseAccessTokenSecret(Guid organisationId)
        {
            // An empty organisation id is rejected, including one read from a token's claim.
            if (organisationId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(organisationId));
            }
            // The GUID is written in its default hyphenated form and upper-cased, so one
            // organisation always yields the same secret.
            var newKey = $"NORLEZO-{organisationId.ToString().ToUpper()}-CLOUD";
            return newKey;
        }

        public static JwtLicenseClaim ValidateToken(Guid uniqueClientId, string licenseToken)
        {
            JwtLicenseClaim claim = Licensing.GetJwtLicenseClaim<JwtLicenseClaim>(uniqueClientId, licenseToken, "license");
            var tokenSecret = GenerateLicenseAccessTokenSecret(claim.OrganisationId);
            var securityKey = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(tokenSecret));
            // The claim is returned whenever this call does not throw.
            Licensing.ValidateJwtToken(licenseToken, securityKey);

            return claim;
        }
    }
}
