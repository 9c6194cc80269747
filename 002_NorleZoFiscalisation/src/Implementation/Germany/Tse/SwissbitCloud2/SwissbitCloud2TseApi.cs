/*
 * Client for one cloud TSE, authenticated with its serial number as user name and its access token
 * as password. Each method maps to one endpoint under api/v1/tse, covering configuration, client
 * registration, exports and the transaction lifecycle. Methods that return nothing use the untyped
 * Put, Post or Delete; the others deserialise the reply into the stated type.
 */
using Microsoft.Extensions.Logging;
using RestSharp.Authenticators;
using RestSharp;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2;

public sealed class SwissbitCloud2TseApi(
    string tseSerialNumber,
    string tseAccessToken,
    bool isTest,
    ILogger logger,
    int commandTimeout = 30000,
    ProxyConfiguration proxyConfiguration = null)
    : SwissbitCloud2ApiBase(
        tseSerialNumber,
        tseAccessToken,
        isTest,
        logger,
        nameof(SwissbitCloud2TseApi),
        commandTimeout,
        proxyConfiguration)
{
    public void ChangeTse(ChangeTseRequest changeTseRequest) =>
        Put("api/v1/tse", changeTseRequest);

    /// <summary>
    /// Sent as a POST with no body.
    /// </summary>
    public void DisableSecureElement() =>
        Post("api/v1/tse/disableSecureElement", null);

    public InfoResponse TseStatus() =>
        Get<InfoResponse>("api/v1/tse");

    public void DeregisterClient(TseDeregisterClientRequest tseDeregisterClientRequest) =>
        Post("api/v1/tse/deregisterClient", tseDeregisterClientRequest);

    public List<string> ListClients() =>
        Get<List<string>>("api/v1/tse/clients");

    public void RegisterClient(TseRegisterClientRequest tseRegisterClientRequest) =>
        Post("api/v1/tse/registerClient", tseRegisterClientRequest);

    /// <summary>
    /// The export id fills the {id} path segment; DeleteExport and ExportStatus address an export
    /// the same way.
    /// </summary>
    public void DeleteExport(string id) =>
        Delete("api/v1/tse/export/{id}", null, new Parameter("id", id, ParameterType.UrlSegment));

    public ExportStatusResponse ExportStatus(string id) =>
        Get<ExportStatusResponse>("api/v1/tse/export/{id}", new Parameter("id", id, ParameterType.UrlSegment));

    public List<ExportStatusResponse> ListExports() =>
        Get<List<ExportStatusResponse>>("api/v1/tse/export");

    /// <summary>
    /// Starts an export with an empty POST body; the reply is deserialised into
    /// StartExportResponse.
    /// </summary>
    public StartExportResponse StartExport() =>
        Post<StartExportResponse>("api/v1/tse/export", null);

    /// <summary>
    /// Start, update and finish each post their own request type, and all three return
    /// TransactionResponse.
    /// </summary>
    public TransactionResponse StartTransaction(StartTransactionRequest startTransactionRequest) =>
        Post<TransactionResponse>("api/v1/tse/startTransaction", startTransactionRequest);

    public TransactionResponse UpdateTransaction(UpdateTransactionRequest updateTransactionRequest) =>
        Post<TransactionResponse>("api/v1/tse/updateTransaction", updateTransactionRequest);

    public TransactionResponse FinishTransaction(FinishTransactionRequest finishTransactionRequest) =>
        Post<TransactionResponse>("api/v1/tse/finishTransaction", finishTransactionRequest);

    /// <summary>
    /// The clientId fills the path segment, so the call returns the last transaction response for
    /// that one client.
    /// </summary>
    public TransactionResponse GetLastTransactionResponse(string clientId) =>
        Get<TransactionResponse>("api/v1/tse/getLastTransactionResponse/{clientId}",
            new Parameter("clientId", clientId, ParameterType.UrlSegment));

    /// <summary>
    /// Started transactions come back as plain integers, not as objects.
    /// </summary>
    public List<int> ListStartedTransactions() =>
        Get<List<int>>("api/v1/tse/transactions");
}
