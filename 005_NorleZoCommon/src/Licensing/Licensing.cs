using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security;

namespace NorleZo.Common.Licensing
{
    /// <summary>
    /// This is the handler-based path; the static class is also used as the claim reader by
    /// ClientLicensing.
    /// </summary>
    public static class Licensing
    {
        /// <summary>
        /// Validates if a license claim with given type exists in the given token.
        /// </summary>
        /// <typeparam name="TClaim">Type of the claim/object.</typeparam>
        /// <param name="uniqueClientId">Allready set <see cref="IClientClaim.UniqueClientId"/> from calling method; prevents stealing of tokens.</param>
        /// <param name="licenseToken">JWT token with defined claims.</param>
        /// <param name="claimName">Name of the claim.</param>
        /// <returns>A <see cref="TClaim"/> object with from the JWT token.</returns>
        public static TClaim GetJwtLicenseClaim<TClaim>(Guid uniqueClientId, string licenseToken, string claimName) where TClaim : IClientClaim
        {
            if (Guid.Empty == uniqueClientId)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            if (string.IsNullOrEmpty(licenseToken))
            {
                throw new ArgumentNullException(nameof(licenseToken));
            }

            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken only parses the token and checks no signature; call this only after
            // validation.
            var jwtSecurityToken = handler.ReadJwtToken(licenseToken);

            // Only the first claim with this name is used; later duplicates are ignored.
            var claimValue = jwtSecurityToken.Claims.FirstOrDefault(f => f.Type == claimName)?.Value;
            if (string.IsNullOrEmpty(claimValue))
            {
                throw new SecurityException("Token invalid.");
            }

            TClaim claim = JsonConvert.DeserializeObject<TClaim>(claimValue);
            // A null deserialization result fails this comparison and throws below rather than
            // returning null.
            if (claim?.UniqueClientId == uniqueClientId)
            {
                return claim;
            }

            throw new SecurityException("Token invalid.");
        }

        /// <summary>
        /// Gets a list of claim types that are contained in the given JWT token.
        /// </summary>
        /// <param name="licenseToken">the JWT token to inspect.</param>
        /// <returns>a <see cref="List{T}"/> of claim types.</returns>
        public static List<string> GetLicenseClaimTypes(string licenseToken)
        {
            if (string.IsNullOrEmpty(licenseToken))
            {
                throw new ArgumentNullException(nameof(licenseToken));
            }

            var handler = new JwtSecurityTokenHandler();
            // This reads claim types without checking the signature, so the result is for
            // inspection only.
            var jwtSecurityToken = handler.ReadJwtToken(licenseToken);

            return jwtSecurityToken.Claims.Select(s => s.Type).ToList();
        }

        /// <summary>
        /// Validates a JWT token.
        /// </summary>
        /// <param name="licenseToken">the JWT token.</param>
        /// <param name="issuerSigningKey">certificate key to check against.</param>
        public static void ValidateJwtToken(string licenseToken, SecurityKey issuerSigningKey)
        {
            if (string.IsNullOrEmpty(licenseToken))
            {
                throw new ArgumentNullException(nameof(licenseToken));
            }

            if (null == issuerSigningKey)
            {
                throw new ArgumentNullException(nameof(issuerSigningKey));
            }


            try
            {
                var handler = new JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadJwtToken(licenseToken);
                var validationParameters = new TokenValidationParameters
                {
                    IssuerSigningKey = issuerSigningKey,
                    ValidateAudience = false,
                    ValidateIssuer = false,
                    ValidateIssuerSigningKey = true,
                    ClockSkew = TimeSpan.Zero
                };
                // Lifetime is still checked by default; issuer and audience are not.
                handler.ValidateToken(licenseToken, validationParameters, out var _);
            }
            catch (Exception)
            {
                // Every failure, including malformed input, becomes the same SecurityException and
                // the inner exception is dropped.
                throw new SecurityException(
                    "Vaildate Token failed.");
            }
        }
    }
}
