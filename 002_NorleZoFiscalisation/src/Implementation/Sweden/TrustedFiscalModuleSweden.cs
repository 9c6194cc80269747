/*
 * Implements Swedish fiscalisation by registering each fiscal document with a remote central
 * control unit and recording the resulting number and signature in a local trail. The constructor
 * picks the control unit driver from client configuration and opens the trail file. Store and
 * reprint share one path: read the last trail number, derive the document number, convert the book
 * date to the module's time zone, send the request, and push a record only after a response
 * arrives. Failures become error responses rather than exceptions, and the trail is left
 * unchanged. Status queries call the control unit's online check.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Sweden.CentralControlUnit;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using static NorleZo.Fiscalisation.TrustedFiscalModuleBase;

namespace NorleZo.Fiscalisation.Implementation.Sweden;

public sealed class TrustedFiscalModuleSweden : TrustedFiscalModuleImplementationBase<ClientConfigurationSweden, SwedishFiscalisationRequiredAttribute, SwedenFiscalProperties>
{
    private ICentralControlUnit _centralControlUnit;
    public const char UniqueCashRegisterSeparator = 'U';
    /// <summary>
    /// The last value in the trail plus one is the number for the next registration.
    /// </summary>
    private NumberTrail _docNumberTrail;

    public TrustedFiscalModuleSweden(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) : base(client, logger, "TrustedFiscalModuleSweden", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
        if (ClientConfiguration.CentralControlUnit == null)
            throw new InvalidOperationException("Central control unit not configured.");

        // Only the AxenaCentralControlUnit driver is supported; any other configured driver makes
        // construction throw.
        switch (ClientConfiguration.CentralControlUnit.ControlUnitDriver)
        {
            case ControlUnitDriver.AxenaCentralControlUnit:
                _centralControlUnit = _LoadAxenaCentralControlUnit();
                break;
            default:
                throw new NotImplementedException();
        }
        // Store and reprint check this same path when the trail reads empty, so the file name must
        // stay in step with them.
        _docNumberTrail = new NumberTrail(new FileStreamProvider(Path.Combine(GetClientStoragePath(), "number.trail"), true), logger);
    }

    public override FiscalClientStatus FiscalClientStatus
    {
        get
        {
            var fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();
            // The state is always OkCentralUnitNone. Control unit reachability is reported
            // separately in SecurityDeviceStates.
            fiscalClientStatus.State = FiscalClientState.OkCentralUnitNone;

            SecurityDeviceState state;
            if (_centralControlUnit == null)
                state = SecurityDeviceState.Error;
            else if (!_centralControlUnit.IsOnline($"se{Client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.Reseller).Identification}"))
                state = SecurityDeviceState.Offline;
            else
                state = SecurityDeviceState.Online;
            fiscalClientStatus.SecurityDeviceStates = new List<SecurityDeviceStateElement>
            {
                new SecurityDeviceStateElement
                {
                    SecurityDeviceIdentifier = _centralControlUnit.GetType().Name,
                    State = state
                }
            };

            return fiscalClientStatus;
        }
    }

    public override FiscalResponse CancelDocument(Model.Document.Document document)
    {
        // Cancellation sends nothing to the control unit and leaves the trail untouched.
        return GetEmptyFiscalResponse();
    }

    public override FiscalResponse CreateDocument(DocumentType documentType)
    {
        // Only reads the next number without storing it, so repeated calls return the same value.
        // A last value of 41 gives 42, and an empty trail gives 1.
        var docNumber = _docNumberTrail.FetchLast();
        return _GetFiscalResponse(null, (docNumber?.Value ?? 0) + 1);
    }

    public override FiscalResponse DecommissionClient(Model.Document.Document endDocument)
    {
        throw new NotImplementedException();
    }

    public override string GetUniqueCashRegisterId()
    {
        return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, UniqueCashRegisterSeparator);
    }

    public override FiscalResponse InitializeClient(Model.Document.Document startDocument)
    {
        return null;
    }

    public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException();
    }

    public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException();
    }

    public override FiscalResponse StoreDocument(Model.Document.Document document)
    {
        return _StoreOrReprintDocument(document);
    }

    public override FiscalResponse ReprintDocument(Model.Document.Document document, string reason, ReprintType? reprintType = null)
    {
        // Reprints follow the store path with the reprint flag set, which reuses the last stored
        // number and sends type "Copy".
        return _StoreOrReprintDocument(document, true);
    }

    protected override List<DocumentValidationError> ValidateDocumentImplementation(Model.Document.Document document, bool reprintDocument = false, ReprintType? reprintType = null)
    {
        return SwedishValidation.ValidateDocument(document);
    }

    /// <summary>
    /// Test environments, an unset platform, and every platform except OfflineQuaviza use the
    /// Windows-style id; OfflineQuaviza uses the IANA id. FindSystemTimeZoneById throws if the host
    /// cannot resolve the chosen id.
    /// </summary>
    protected override TimeZoneInfo GetTimeZoneInfoForModule()
    {
        if (FiscalModuleEnvironment == FiscalModuleEnvironment.Test)
            return TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time");

        if (FiscalClient.PlatformType == null)
            return TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time");

        switch (FiscalClient.PlatformType)
        {
            case PlatformType.OfflineQuaviza:
                return TimeZoneInfo.FindSystemTimeZoneById("Europe/Stockholm");
            default:
                return TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time");
        }
    }

    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        return _GetFiscalResponse(null);
    }

    private FiscalResponse _GetFiscalResponse(List<DocumentTaxPosition> taxPositions, int fiscalisationDocumentNumber = 0, string signature = "", string controlUnitSerial = "", string userMessage = "", string errorDescription = "", string printMessage = "")
    {
        // Every response carries the unique cash register id. When no number is given, the fiscal
        // number is 0.
        return FiscalResponseSweden.GetFiscalResponseSweden(fiscalisationDocumentNumber, taxPositions, 0, signature, GetUniqueCashRegisterId(), printMessage, errorDescription, controlUnitSerial, userMessage);
    }

    private ICentralControlUnit _LoadAxenaCentralControlUnit()
    {
        // Throws unless the parameter list exists, is non-empty and contains an entry named by
        // ApiKeyParameterName, so the First call below always finds one.
        if (ClientConfiguration.CentralControlUnit.ControlUnitParameter == null
            || ClientConfiguration.CentralControlUnit.ControlUnitParameter.Count == 0
            || ClientConfiguration.CentralControlUnit.ControlUnitParameter.All(a => a.ParameterName != AxenaCentralControlUnit.ApiKeyParameterName))
            throw new InvalidOperationException("ApiKey parameter not provided to load axena central control unit.");

        string baseUrl;
        // Test clients are sent to the test host and all others to the production host.
        if (Client.TestClient)
            baseUrl = "https://s.srv4pos.com";
        else
            baseUrl = "https://a.srv4pos.com";

        var apiKey = ClientConfiguration.CentralControlUnit.ControlUnitParameter.First(f => f.ParameterName == AxenaCentralControlUnit.ApiKeyParameterName).ParameterValue;
        // The proxy is taken from the cloud service when one exists; otherwise it is null.
        return new AxenaCentralControlUnit(apiKey, baseUrl, _logger, DebugInfoWriter, proxyConfiguration: CloudService?.ProxyConfiguration);
    }

    private FiscalResponse _StoreOrReprintDocument(Model.Document.Document document, bool reprint = false)
    {
        // Document types outside FiscalDocumentTypes are not registered: they get an empty
        // response and the trail is not read.
        if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
        {
            var docNumber = _docNumberTrail.FetchLast();
            // If the trail yields no record while its file has content, the numbering would
            // restart at 1. Throwing stops that duplicate sequence.
            if (docNumber == null && File.Exists(Path.Combine(GetClientStoragePath(), "number.trail")) && new FileInfo(Path.Combine(GetClientStoragePath(), "number.trail")).Length > 0)
                throw new InvalidOperationException("Trail is returning no record, but file exists.");
            int nextFiscalisationDocumentNumber = (docNumber?.Value ?? 0) + 1;

            // A reprint reuses the last stored number. With a last value of 41, an original gets
            // 42 and a reprint gets 41.
            if (reprint)
                nextFiscalisationDocumentNumber--;

            CentralControlUnitResponse response = null;

            _logger.LogDebug($"BookDate of document with id '{document.DocumentGuid}': '{document.BookDate:O}' sent by client.");

            var dateConvertFrom = GetTimeZoneInfoForModule();
            // The instant is preserved and only the offset changes to that of the chosen zone, so
            // the control unit receives local time.
            var convertedDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(document.BookDate, dateConvertFrom.Id);

            _logger.LogDebug($"BookDate of document with id '{document.DocumentGuid}' converted to sweden timezone: '{convertedDate:O}'.");
            
            try
            {
                var request = new CentralControlUnitRequest
                {
                    BookDate = convertedDate,
                    GrossAmount = document.GetTotalGrossAmount(),
                    DocumentType = document.DocumentType,
                    TaxPositions = document.GetTaxPositions(true, valuePositionCalculation: CountryProperties.NetValuePositionCalculation)?.ToList(),
                    Refund = document.GetTotalGrossAmount() < 0M,
                    UniqueCashRegisterId = GetUniqueCashRegisterId(),
                    DocumentNumber = nextFiscalisationDocumentNumber,
                    DocumentGuid = document.DocumentGuid,
                    OrganizationId = $"se{Client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.Reseller).Identification}",
                    Reprint = reprint
                };
                _logger.LogInformation($"Request sent: {JsonConvert.SerializeObject(request)}");
                // Any exception while building or sending the request, including a missing
                // reseller identification, ends in an error response. Because no record is pushed,
                // a retry reuses the same number.
                response = _centralControlUnit.GetResponse(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Error '{e.Message}' getting response from cloud control unit.");
                return _GetFiscalResponse(null, errorDescription: $"CCU communication error: '{e.Message}'.", userMessage: $"Error contacting cloud control unit. Try again/cancel purchase.");
            }

            if (response != null)
            {
                var fiscalTrail = new IntegerStorageRecord(nextFiscalisationDocumentNumber)
                {
                    Signature = response.Signature,
                };
                // The record is pushed only after a response arrives. A reprint pushes its number
                // again, so the last value is unchanged and the next sale still gets last + 1.
                _docNumberTrail.Push(fiscalTrail);

                string printMessage = string.Empty;
                if (reprint)
                    printMessage = "ej kvitto";

                return _GetFiscalResponse(document.TaxPositions, document.FiscalDocumentNumber, response.Signature, response.ControlUnitSerial, printMessage: printMessage);
            }
            // A null response without an exception is also reported as a communication error, and
            // the trail stays unchanged.
            return _GetFiscalResponse(null, userMessage: $"Unable to contact cloud control unit. Try again/cancel purchase.", errorDescription: $"CCU communication error.");
        }
        return GetEmptyFiscalResponse();
    }
}
