/*
 * Shared base for clients of the web TSE REST service. It picks the production or the test host
 * and attaches HTTP Basic credentials to each client it creates. It turns timeouts and 401 replies
 * into specific exceptions, and all other errors go to the inherited handling. Subclasses supply
 * only their credentials and their endpoint calls.
 */
using Microsoft.Extensions.Logging;
using RestSharp;
using RestSharp.Authenticators;
using NorleZo.Common;
using System;
using System.Net;
using System.Security.Authentication;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2;

public abstract class SwissbitCloud2ApiBase : RestServiceBasicClient<ApiErrorModel>
{
    private readonly string _username;
    private readonly string _password;
    private readonly bool _isTest;

    protected SwissbitCloud2ApiBase(string username, string password, bool isTest, ILogger logger,
        string logSource, int commandTimeout = 0, ProxyConfiguration proxyConfiguration = null)
        : base(GetBaseUrl(isTest), logger, logSource, commandTimeout, proxyConfiguration)
    {
        // Both credentials are required; null or empty values raise ArgumentNullException, so no
        // instance exists without them.
        if (string.IsNullOrEmpty(username))
            throw new ArgumentNullException(nameof(username));
        if (string.IsNullOrEmpty(password))
            throw new ArgumentNullException(nameof(password));

        _username = username;
        _password = password;
        RequestIdParameter = "REQUEST-ID";
    }

    private static string GetBaseUrl(bool isTest) =>
        isTest ? "https://dev.web-tse.de" : "https://web-tse.de";

    /// <summary>
    /// Sealed so subclasses cannot drop the Basic authenticator; it takes the base client and only
    /// adds the credentials.
    /// </summary>
    protected sealed override RestClient CreateClient()
    {
        var client = base.CreateClient();
        client.Authenticator = new HttpBasicAuthenticator(_username, _password);
        return client;
    }

    /// <summary>
    /// Sealed pass-through, so subclasses cannot change how requests are built.
    /// </summary>
    protected sealed override RestRequest CreateRequest(string url, Method method, params Parameter[] parameters)
    {
        return base.CreateRequest(url, method, parameters);
    }

    protected override void ProcessResponseError(string errorMessage, IRestResponse response)
    {
        // A timed-out request becomes TimeoutException and a 401 becomes AuthenticationException;
        // every other error goes to the base handler.
        if (response.ResponseStatus == ResponseStatus.TimedOut)
            throw new TimeoutException("Timeout connecting to swissbit cloud.");

        if (response.StatusCode == HttpStatusCode.Unauthorized)
            throw new AuthenticationException("Authentication failed!");

        base.ProcessResponseError(errorMessage, response);
    }
}
