/*
 * Access token with its lifetime given both as seconds and as an absolute DateTimeOffset, plus a
 * refresh token with its own expiry.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model
{
    public class AuthenticationResponse
    {
        public string AccessToken { get; set; }
        public int ExpiresInSeconds { get; set; }
        public DateTimeOffset Expires { get; set; }
        public RefreshToken RefreshToken { get; set; }
    }

    public class RefreshToken
    {
        public string Token { get; set; }
        public DateTimeOffset Expires { get; set; }
    }
}
