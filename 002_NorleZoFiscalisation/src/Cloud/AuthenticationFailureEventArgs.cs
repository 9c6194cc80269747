using System;

namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// Event data for a failed cloud authentication: the client together with the key and secret
    /// that were used.
    /// </summary>
    public class AuthenticationFailureEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the unique client identifier.
        /// </summary>
        /// <value>
        /// The unique client identifier.
        /// </value>
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        /// <value>
        /// The API key.
        /// </value>
        public string CloudApiKey { get; set; }

        /// <summary>
        /// Gets or sets the API secret.
        /// </summary>
        /// <value>
        /// The API secret.
        /// </value>
        public string CloudApiSecret { get; set; }
    }
}
