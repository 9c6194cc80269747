/*
 * Client for credit-token operations, authenticated with a credit client id and secret. Its calls
 * create a TSE, query a TSE creation by id and read the token status. Its timeout defaults to
 * 30000, while the base defaults to 0.
 */
using Microsoft.Extensions.Logging;
using RestSharp.Authenticators;
using RestSharp;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2;

public sealed class SwissbitCloud2CreditTokenApi(
    string creditClientId,
    string creditClientSecret,
    bool isTest,
    ILogger logger,
    int commandTimeout = 30000,
    ProxyConfiguration proxyConfiguration = null)
    : SwissbitCloud2ApiBase(
        creditClientId,
        creditClientSecret,
        isTest,
        logger,
        nameof(SwissbitCloud2CreditTokenApi),
        commandTimeout,
        proxyConfiguration)
{
    public CreateTseResponse CreateTse(CreateTseRequest req) =>
        Post<CreateTseResponse>("api/v1/tses", req);

    /// <summary>
    /// The id is placed into the {creationId} path segment.
    /// </summary>
    public QueryTseCreationStatusResponse CreationStatus(string creationId) =>
        Get<QueryTseCreationStatusResponse>("api/v1/tses/{creationId}",
            new Parameter("creationId", creationId, ParameterType.UrlSegment));

    public CreditTokenInfo CreditTokenStatus() =>
        Get<CreditTokenInfo>("api/v1/creditToken");
}
