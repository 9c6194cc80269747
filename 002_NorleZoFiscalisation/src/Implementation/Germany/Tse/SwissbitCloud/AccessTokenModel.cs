using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud
{
    /// <summary>
    /// Access token model used to provide authentication for the DirectCloud-API
    /// </summary>
    public class AccessTokenModel
    {
        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the type of the token (should be a bearer token).
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Gets or sets the expires in (in seconds).
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets the JTI (JWT identifier)
        /// </summary>
        public string Jti { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="AccessTokenModel"/> is expired.
        /// </summary>
        /// <value><c>true</c> if expired; otherwise, <c>false</c>.</value>
        public bool Expired => CreateTime.AddSeconds(ExpiresIn) < DateTime.Now;

        /// <summary>
        /// Gets the create time.
        /// </summary>
        /// <value>The create time.</value>
        public DateTime CreateTime { get; } = DateTime.Now;
    }
}
