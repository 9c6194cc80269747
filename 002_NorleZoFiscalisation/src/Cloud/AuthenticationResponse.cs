namespace NorleZo.Common
{
    /// <summary>
    /// Tokens of a REST service login; the expiry times are unix seconds. Derived models map the
    /// members onto the service's JSON keys.
    /// </summary>
    public class AuthenticationResponse
    {
        public virtual string JwtToken { get; set; }

        public virtual long JwtTokenExpiresAt { get; set; }

        public virtual string RefreshToken { get; set; }

        public virtual long RefreshTokenExpiresAt { get; set; }
    }
}
