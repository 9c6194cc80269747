using Microsoft.Extensions.Logging;
using NorleZo.Common;
using RestSharp;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// JSON REST client for a service that hands out a bearer token for an api key and secret.
    /// The login runs before the first request and again when the token has expired (with the
    /// refresh token while that is valid).
    /// </summary>
    public abstract class RestServiceClient<TAuthenticationResponse, TErrorModel> : RestServiceBasicClient<TErrorModel>
        where TAuthenticationResponse : AuthenticationResponse
        where TErrorModel : ApiErrorModel
    {
        private readonly string _apiKey;
        private readonly string _apiSecret;
        private bool _authenticating;

        protected RestServiceClient(string baseUrl, ILogger logger, string logSource, string apiKey, string apiSecret, int commandTimeout = 0, ProxyConfiguration proxyConfiguration = null)
            : base(baseUrl, logger, logSource, commandTimeout, proxyConfiguration)
        {
            _apiKey = apiKey;
            _apiSecret = apiSecret;
        }

        /// <summary>
        /// The tokens of the current login; null before the first request and after sign-out.
        /// </summary>
        public TAuthenticationResponse AuthenticationResponse { get; private set; }

        protected abstract TAuthenticationResponse AuthenticateImplementation(string key, string secret);

        protected abstract TAuthenticationResponse AuthenticateImplementation(string refreshToken);

        protected abstract void ProcessSignOut();

        /// <summary>
        /// Logs in now (with the refresh token while it is valid).
        /// </summary>
        public void Authenticate()
        {
            _authenticating = true;
            try
            {
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                AuthenticationResponse = AuthenticationResponse != null && !string.IsNullOrEmpty(AuthenticationResponse.RefreshToken) && AuthenticationResponse.RefreshTokenExpiresAt > now
                    ? AuthenticateImplementation(AuthenticationResponse.RefreshToken)
                    : AuthenticateImplementation(_apiKey, _apiSecret);
            }
            finally
            {
                _authenticating = false;
            }
        }

        public void SignOut()
        {
            ProcessSignOut();
            AuthenticationResponse = null;
        }

        protected override RestRequest CreateRequest(string url, Method method, params Parameter[] parameters)
        {
            var request = base.CreateRequest(url, method, parameters);
            if (!_authenticating)
            {
                // Renewed a minute before it runs out.
                if (AuthenticationResponse == null || AuthenticationResponse.JwtTokenExpiresAt < DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeSeconds())
                {
                    Authenticate();
                }

                request.AddHeader("Authorization", "Bearer " + AuthenticationResponse.JwtToken);
            }

            return request;
        }
    }
}
