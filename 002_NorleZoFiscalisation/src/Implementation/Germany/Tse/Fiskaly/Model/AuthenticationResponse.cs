/*
 * Binds fiskaly's token response names to the shared authentication response: access_token,
 * refresh_token and their two expiry fields. The overrides exist only to attach the JSON names;
 * the values are stored in the base properties, so code using the base type sees them.
 */
using NorleZo.Common;
using Newtonsoft.Json;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model
{
    public class AuthenticationResponse : NorleZo.Common.AuthenticationResponse
    {
        [JsonProperty("access_token")]
        public override string JwtToken { get => base.JwtToken; set => base.JwtToken = value; }

        [JsonProperty("access_token_expires_at")]
        public override long JwtTokenExpiresAt { get => base.JwtTokenExpiresAt; set => base.JwtTokenExpiresAt = value; }

        [JsonProperty("refresh_token")]
        public override string RefreshToken { get => base.RefreshToken; set => base.RefreshToken = value; }

        [JsonProperty("refresh_token_expires_at")]
        public override long RefreshTokenExpiresAt { get => base.RefreshTokenExpiresAt; set => base.RefreshTokenExpiresAt = value; }
    }
}
