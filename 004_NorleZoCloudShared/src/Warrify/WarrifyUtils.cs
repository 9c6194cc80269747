/*
 * Requests an OAuth2 access token with the client-credentials grant. It sends the client id and
 * secret as HTTP Basic authentication and the grant type as a JSON body, then returns the
 * response's access_token field.
 */
using RestSharp;
using RestSharp.Authenticators;
using System;

namespace NorleZo.Cloud.Shared.Warrify
{
    public static class WarrifyUtils
    {
        public static string GetOauth2Token(string clientId, string clientSecret)
        {
            var client = new RestClient(new Uri("https://iam.global.prod.warrify.cloud/v1"))
            {
                Authenticator = new HttpBasicAuthenticator(clientId, clientSecret)
            };
            
            var request = new RestRequest("oauth2/token", Method.POST);
            request.AddJsonBody(new { grant_type = "client_credentials" });

            var response = client.Execute<dynamic>(request);
            return response.Data["access_token"];
        }
    }
}
