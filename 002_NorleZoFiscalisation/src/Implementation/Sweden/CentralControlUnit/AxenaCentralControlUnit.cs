/*
 * Sends sale and refund registrations to a remote control unit over REST and reports whether that
 * service answers. GetResponse turns a CentralControlUnitRequest into a JSON body with amounts in
 * hundredths, posts it, and returns the deserialized CentralControlUnitResponse. IsOnline probes a
 * handshake endpoint. Every call goes through the client from CreateClient, which attaches a token
 * derived from the constructor's API key.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using System.Text;
using NorleZo.Cloud.Shared.DebugInfoWriter;

namespace NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;

public class AxenaCentralControlUnit : RestServiceBasicClient<ApiErrorModel>, ICentralControlUnitConfiguration<AxenaDriverInfo>, ICentralControlUnit
{
    private string _apiKey;
    private readonly IDebugInfoWriter _debugInfoWriter;
    public const string ApiKeyParameterName = "apiKey";
    public const string ProductionNumberParameterName = "productionNumber";
    public const string ActivationIdParameterName = "activationId";

    /// <summary>
    /// A null or empty key is rejected here because CreateClient builds the authentication token
    /// from it. The debug writer may be null, and then debug output is skipped.
    /// </summary>
    public AxenaCentralControlUnit(string apiKey, string baseUrl, ILogger logger, IDebugInfoWriter debugInfoWriter, int commandTimeout = 0, ProxyConfiguration proxyConfiguration = null) : base(baseUrl, logger, nameof(AxenaCentralControlUnit), commandTimeout, proxyConfiguration)
    {
        if (string.IsNullOrEmpty(apiKey))
            throw new ArgumentNullException(ApiKeyParameterName);

        _apiKey = apiKey;
        _debugInfoWriter = debugInfoWriter;
    }

    public CentralControlUnitResponse GetResponse(CentralControlUnitRequest request)
    {
        // A factor of -1 flips the sign of every amount sent. For example, a refund whose gross is
        // -10.00 posts Amount 1000.
        int factor = 1;
        if (request.Refund)
            factor = -1;

        var taxPositions = new Dictionary<string, string>();
        // Each key is the VAT rate rounded to a whole percent, and each value is the VAT amount in
        // hundredths with the refund sign applied. For example, 25.0 % with 12.50 becomes "25" →
        // "1250". Two positions whose rates round to the same percent make Add throw.
        foreach (var taxPosition in request.TaxPositions)
            taxPositions.Add(Convert.ToInt64(Math.Round(taxPosition.VatPercent1, 0)).ToString(), Convert.ToInt64(Math.Round(taxPosition.VatAmount, 2) * 100M * factor).ToString());

        string documentTypeTextValue;
        // A reprint is always sent as "Copy", whatever its type. Only originals go through the
        // mapping, and there any unlisted type throws.
        if (request.Reprint)
        {
            documentTypeTextValue = "Copy";
        }
        else
        {
            switch (request.DocumentType)
            {
                case DocumentType.Invoice:
                case DocumentType.ProForma:
                case DocumentType.Receipt:
                case DocumentType.SaleReceipt:
                case DocumentType.Refund:
                    documentTypeTextValue = "Normal";
                    break;
                case DocumentType.DeliveryNote:
                case DocumentType.ProformaInvoice:
                    documentTypeTextValue = "Proforma";
                    break;
                default:
                    throw new NotSupportedException($"Document type '{request.DocumentType}' not supported.");
            }
        }

        var body = new
        {
            Amount = Convert.ToInt64(Math.Round(request.GrossAmount, 2) * 100M * factor),
            Retur = request.Refund,
            Type = documentTypeTextValue,
            DocNum = request.DocumentNumber,
            BookDate = request.BookDate,
            AdditionalParameters = taxPositions
        };
        var debugBody = JsonConvert.SerializeObject(body);
        // The body is written under the document guid before the post, so it is recorded even when
        // the call then fails.
        _debugInfoWriter?.WriteDebugInfo(request.DocumentGuid.ToString(), debugBody, DebugInfoTypes.Request);
        _debugInfoWriter?.ClearDebugInfo();
        return Post<CentralControlUnitResponse>($"v45/{request.OrganizationId}/registration/{request.UniqueCashRegisterId}/kd", body);
    }

    public bool IsOnline(string organizationId)
    {
        if (string.IsNullOrEmpty(organizationId))
            throw new ArgumentNullException(nameof(organizationId));

        try
        {
            // Any non-null reply counts as online. An exception from the call returns false
            // instead of reaching the caller.
            var handshakeResult = Get<dynamic>("v44/auth/handshake");

            if (handshakeResult != null)
                return true;
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public AxenaDriverInfo GetUnitDriverInfo()
    {
        return new AxenaDriverInfo();
    }

    public static string Btoa(string toEncode)
    {
        var stringToBytes = System.Text.Encoding.GetEncoding(28591).GetBytes(toEncode);
        return Convert.ToBase64String(stringToBytes);
    }

    protected override RestClient CreateClient()
    {
        var restClient = base.CreateClient();

        // The token is set only when the base client has none yet. It is the Base64 form of the
        // API key's bytes, as produced by Btoa.
        if (restClient.Authenticator == null)
            restClient.Authenticator = new TokenAuthenticator(Btoa(_apiKey));
        return restClient;
    }
}
