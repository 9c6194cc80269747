/*
 * RestSharp authenticator that sends a fixed, non-empty token in the Authorization header of every
 * request it handles.
 */
using RestSharp;
using RestSharp.Authenticators;

// ReSharper disable once CheckNamespace
namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit
{
    public class TokenAuthenticator : IAuthenticator
    {
        private string _token;

        public TokenAuthenticator(string token)
        {
            if (string.IsNullOrEmpty(token))
                throw new System.ArgumentNullException(nameof(token));

            _token = token;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            // AddOrUpdate replaces any existing Authorization header, so a request handled twice
            // still carries one header.
            request.AddOrUpdateParameter("Authorization", "Basic " + _token, ParameterType.HttpHeader);
        }
    }
}
