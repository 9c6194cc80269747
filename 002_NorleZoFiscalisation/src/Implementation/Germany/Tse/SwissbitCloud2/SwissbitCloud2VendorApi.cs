/*
 * Client for vendor-level management of credit tokens, authenticated with a vendor client and
 * secret. It lists, creates, changes and terminates tokens, lists the TSEs of a token and fetches
 * a monthly usage report. Calls for one token put its credit client id into the path segment.
 */
using Microsoft.Extensions.Logging;
using RestSharp;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2;

public sealed class SwissbitCloud2VendorApi(
    string vendorApiClient,
    string vendorApiSecret,
    bool isTest,
    ILogger logger,
    int commandTimeout = 30000,
    ProxyConfiguration proxyConfiguration = null)
    : SwissbitCloud2ApiBase(
        vendorApiClient,
        vendorApiSecret,
        isTest,
        logger,
        nameof(SwissbitCloud2VendorApi),
        commandTimeout,
        proxyConfiguration)
{
    public List<CreditTokenResponse> ListCreditTokens() =>
        Get<List<CreditTokenResponse>>("api/v1/creditTokens");

    public List<TseVendorItem> ListTsesForCreditToken(string creditClientId) =>
        Get<List<TseVendorItem>>("api/v1/creditTokens/{creditClientId}/tses",
            new Parameter("creditClientId", creditClientId, ParameterType.UrlSegment));

    public CreateCreditTokenResponse CreateCreditToken(CreateCreditTokenRequest req) =>
        Post<CreateCreditTokenResponse>("api/v1/creditTokens", req);

    /// <summary>
    /// The PUT body reuses CreateCreditTokenRequest, the same type used when a token is created.
    /// </summary>
    public void ChangeCreditToken(string creditClientId, CreateCreditTokenRequest req) =>
        Put("api/v1/creditTokens/{creditClientId}", req,
            new Parameter("creditClientId", creditClientId, ParameterType.UrlSegment));

    /// <summary>
    /// Termination is a POST with no body.
    /// </summary>
    public void TerminateCreditToken(string creditClientId) =>
        Post("api/v1/creditTokens/{creditClientId}/terminate", null,
            new Parameter("creditClientId", creditClientId, ParameterType.UrlSegment));

    /// <summary>
    /// Year and month are sent as query-string parameters, while the credit client id stays in the
    /// path.
    /// </summary>
    public CreditTokenUsageResponse UsageReport(string creditClientId, int year, int month) =>
        Get<CreditTokenUsageResponse>("api/v1/creditTokens/{creditClientId}/usage",
            new Parameter("creditClientId", creditClientId, ParameterType.UrlSegment),
            new Parameter("year", year, ParameterType.QueryString),
            new Parameter("month", month, ParameterType.QueryString));
}
