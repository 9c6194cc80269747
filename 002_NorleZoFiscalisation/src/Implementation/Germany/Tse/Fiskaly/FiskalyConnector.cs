/*
 * Connects the base REST client to the fiskaly service. Authentication posts either the key and
 * secret or a refresh token to the same "auth" resource, and failed responses are turned into .NET
 * exceptions. The typed error hook first looks for a failed PUT on a "/tx" resource whose error
 * body says the transaction number does not yet exist, and throws KeyNotFoundException for it;
 * other cases go to the base handler. The message-based hook maps timeouts, status 0 and 401 to
 * TimeoutException or AuthenticationException, and every other failure to HttpRequestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model;
using RestSharp;
using AuthenticationResponse = NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model.AuthenticationResponse;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly;

public sealed class FiskalyConnector : RestServiceClient<AuthenticationResponse, ApiError>
{
    public FiskalyConnector(string apiKey, string apiSecret, ILogger logger, string baseAddress, int commandTimeout = 3000, ProxyConfiguration proxyConfiguration = null)
        : base(baseAddress, logger, nameof(FiskalyConnector), apiKey, apiSecret, commandTimeout, proxyConfiguration)
    {
        // The base constructor has already received the credentials when these checks run. Both
        // null and "" throw ArgumentNullException.
        if (string.IsNullOrEmpty(apiKey))
        {
            throw new ArgumentNullException(nameof(apiKey));
        }

        if (string.IsNullOrEmpty(apiSecret))
        {
            throw new ArgumentNullException(nameof(apiSecret));
        }
    }


    public bool FetchGivenTransactionNotStartetd { get; set; }


    /// <summary>
    /// Both authentication paths post to "auth"; only the request body differs.
    /// </summary>
    protected override AuthenticationResponse AuthenticateImplementation(string key, string secret)
    {
        return Post<AuthenticationResponse>("auth", new ApiKeyAuthentication { ApiKey = key, ApiSecret = secret });
    }

    protected override AuthenticationResponse AuthenticateImplementation(string refreshToken)
    {
        // Sends the refreshToken argument in the body under the "refresh_token" name.
        return Post<AuthenticationResponse>("auth", new { refresh_token = refreshToken });
    }

    /// <summary>
    /// Nothing is sent to the service on sign-out.
    /// </summary>
    protected override void ProcessSignOut()
    {
    }

    protected override void ProcessResponseError<TReturnType>(IRestResponse<TReturnType> response)
    {
        // Only an unsuccessful PUT whose resource path contains "/tx" is inspected, so other
        // errors skip the extra deserialization.
        if (!response.IsSuccessful && response.Request.Resource.Contains("/tx") && response.Request.Method == Method.PUT)
        {
            var error = JsonConvert.DeserializeObject<ApiError>(response.Content);
            // Both the code E_TX_UPSERT and the message text must match, and a body that
            // deserializes to null skips the check. Callers can catch KeyNotFoundException to tell
            // a transaction that was never started from other failures.
            if (error != null && error.Code == "E_TX_UPSERT" && error.Message.Contains("`tx_number` does not yet exist"))
            {
                // transaction does not exist
                throw new KeyNotFoundException("Given transaction not started.");
            }
        }

        base.ProcessResponseError(response);
    }

    protected override void ProcessResponseError(string errorMessage, IRestResponse response)
    {
        // This is checked before the status switch, so a timed-out request reports the timeout
        // message instead of the connection-error one.
        if (response.ResponseStatus == ResponseStatus.TimedOut)
        {
            throw new TimeoutException("Timeout connecting to fiskaly.");
        }

        switch (response.StatusCode)
        {
            // Status 0 means no HTTP status arrived. It is still reported as a TimeoutException,
            // with the transport exception kept as the inner exception.
            case 0:
                throw new TimeoutException("Error connecting to fiskaly.", response.ErrorException);
            case HttpStatusCode.Unauthorized:
                throw new AuthenticationException("You have to authenticate to the service first.");
        }

        // Any other status becomes a generic error; for example, status 500 with message "x" gives
        // "StatusCode: 500, Message: x.".
        throw new HttpRequestException($"StatusCode: {(int)response.StatusCode}, Message: {errorMessage}.", response.ErrorException);
    }

}
