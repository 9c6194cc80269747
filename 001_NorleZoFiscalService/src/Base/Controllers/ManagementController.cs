using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Licensing;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ClientStatus;

namespace NorleZo.FiscalService.Base.Controllers;

public abstract class ManagementController : BaseController
{
  protected readonly FiscalModuleManagement FiscalModuleManagement;
  protected readonly CloudService CloudService;

  protected ManagementController(ILogger logger, ConfigurationProviderBase fileConfigurationProvider, ITrustedFiscalModuleService fiscalModuleCache, IAppSettings appSettings, CloudService cloudService, IClientStatusReporter clientStatusReporter) : base(logger, fiscalModuleCache)
  {
    if (fileConfigurationProvider == null) throw new ArgumentNullException(nameof(fileConfigurationProvider));

    FiscalModuleManagement = new FiscalModuleManagement(logger, fileConfigurationProvider, clientStatusReporter, "", appSettings?.ProxyConfiguration);
    CloudService = cloudService;
  }

  #region fiscal client config

  /// <summary>
  /// create a new fiscal module client using cloud information
  /// </summary>
  /// <param name="companyIdentification">Company identification of the license to be returned (TIN, VATIN or where language specific VAT number)</param>
  /// <param name="cloudApiKey">cloud API key information</param>
  /// <param name="cloudApiSecret">cloud API secret information</param>
  /// <returns>client id</returns>
  [Route("clients/byCloud")]
  [HttpPut]
  public Guid CreateClientByCloud([FromQuery] CompanyIdentification companyIdentification, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey,
    [FromBody] string cloudApiSecret)
  {
    if (companyIdentification == null)
      throw new ArgumentNullException(nameof(companyIdentification));
    if (string.IsNullOrEmpty(storeNumber))
      throw new ArgumentNullException(nameof(storeNumber));
    if (string.IsNullOrEmpty(terminalNumber))
      throw new ArgumentNullException(nameof(terminalNumber));
    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));
    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    return FiscalModuleManagement.CreateClientByCloud(companyIdentification, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
  }

  /// <summary>
  /// create a new fiscal module client using cloud information
  /// </summary>
  /// <param name="licenseConsumerId">LicenseConsumerId of the license to be returned</param>
  /// <param name="cloudApiKey">cloud API key information</param>
  /// <param name="cloudApiSecret">cloud API secret information</param>
  /// <returns>client id</returns>
  [Route("clients/byCloud/id")]
  [HttpPut]
  public Guid CreateClientByCloud([FromQuery] Guid licenseConsumerId, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey,
    [FromBody] string cloudApiSecret)
  {
    if (licenseConsumerId == Guid.Empty)
      throw new ArgumentNullException(nameof(licenseConsumerId));
    if (string.IsNullOrEmpty(storeNumber))
      throw new ArgumentNullException(nameof(storeNumber));
    if (string.IsNullOrEmpty(terminalNumber))
      throw new ArgumentNullException(nameof(terminalNumber));
    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));
    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    return FiscalModuleManagement.CreateClientByCloud(licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
  }

  /// <summary>
  /// Updates a client with cloud keys
  /// </summary>
  /// <param name="clientId">client id to be updated</param>
  [Route("clients/byCloud/{clientId}")]
  [HttpPut]
  public IActionResult UpdateClientByCloud([FromRoute] Guid clientId, [FromQuery] string cloudApiKey, [FromBody] string cloudApiSecret)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));
    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));
    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    if (FiscalModuleManagement.ClientExists(clientId) == false)
      return NotFound();

    FiscalClient fiscalClient = FiscalModuleManagement.UpdateClientByCloud(clientId, cloudApiKey, cloudApiSecret);
    if (fiscalClient != null)
    {
      FiscalModuleCache.RestartFiscalModule(fiscalClient.UniqueClientId, cloudApiKey, cloudApiSecret);
    }

    return Ok();
  }

  /// <summary>
  /// The client with the given id could connect to the cloud and is therefore a trusted module
  /// </summary>
  [Route("cloud/connect")]
  [HttpPost]
  public void CloudConnect([FromQuery] Guid clientId, [FromQuery] string cloudApiKey, [FromBody] string cloudApiSecret)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));
    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));
    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);
  }

  /// <summary>
  /// Check and update license by cloud
  /// </summary>
  [Route("cloud/updateLicense")]
  [HttpPost]
  public void UpdateLicense([FromQuery] Guid clientId, [FromQuery] string cloudApiKey, [FromBody] string cloudApiSecret)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));
    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));
    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    string newLicense = module.UpdateLicense(cloudApiKey, cloudApiSecret, true);
    if (string.IsNullOrEmpty(newLicense))
      throw new InvalidOperationException($"Error getting license key from cloud.");

    FiscalClient client = FiscalModuleManagement.GetClient(clientId);
    if (client != null)
    {
      client.LicenseKey = newLicense;
    }

    FiscalModuleManagement.UpdateClient(client);
  }

  /// <summary>
  /// returns the fiscal module client with the given id
  /// </summary>
  /// <param name="clientId">client id to search for</param>
  /// <returns>fiscal module client</returns>
  [Route("clients/{clientId}")]
  [HttpGet]
  public FiscalClient GetClient([FromRoute] Guid clientId)
  {
    return FiscalModuleManagement.GetClient(clientId);
  }

  /// <summary>
  /// returns the fiscal module client id  with the given license consumer id, store number and terminal number
  /// </summary>
  /// <param name="licenseConsumerId">license consumer id</param>
  /// <param name="storeNumber">store number</param>
  /// <param name="terminalNumber">terminal number</param>
  /// <returns>fiscal module client id or 404</returns>
  [Route("clients/id")]
  [HttpGet]
  public IActionResult GetClientId([FromQuery] Guid licenseConsumerId, [FromQuery] string storeNumber, [FromQuery] string terminalNumber)
  {
    if (licenseConsumerId == Guid.Empty)
      throw new ArgumentNullException(nameof(licenseConsumerId));
    if (string.IsNullOrEmpty(storeNumber))
      throw new ArgumentNullException(nameof(storeNumber));
    if (string.IsNullOrEmpty(terminalNumber))
      throw new ArgumentNullException(nameof(terminalNumber));

    List<FiscalClient> clients = FiscalModuleManagement.GetClients();
    Guid? clientId = clients.FirstOrDefault(f => f.LicenseConsumerId == licenseConsumerId && f.StoreNumber == storeNumber && f.TerminalNumber == terminalNumber)?.UniqueClientId;
    if (clientId.HasValue)
      return new ObjectResult(clientId.Value);

    return new NotFoundObjectResult("No client found.");
  }

  /// <summary>
  /// returns the license consumer id of the fiscal module client with the the given company identification (identification)
  /// </summary>
  /// <param name="type">company identification id (VATIN, TIN or specific)</param>
  /// <param name="identification">company identification value of the specific identification type</param>
  [Route("clients/licenseConsumerId")]
  [HttpGet]
  public IActionResult GetLicenseConsumerId([FromQuery] CompanyIdentification.IdentificationType type, [FromQuery] string identification)
  {
    if (string.IsNullOrEmpty(identification))
      throw new ArgumentNullException(nameof(identification));

    List<FiscalClient> clients = FiscalModuleManagement.GetClients();
    Guid? licenseConsumerId = clients.FirstOrDefault(f => f.CompanyIdentification.Any(a => a.Type == type && a.Identification == identification))?.LicenseConsumerId;
    if (licenseConsumerId.HasValue)
      return new OkObjectResult(licenseConsumerId.Value);

    return new NotFoundObjectResult("No license consumer found.");
  }

  /// <summary>
  /// deletes the fiscal module client with the given id
  /// </summary>
  [Route("clients/{clientId}")]
  [HttpDelete]
  public StatusCodeResult DeleteClient([FromRoute] Guid clientId)
  {
    FiscalModuleManagement.DeleteClient(clientId);
    FiscalModuleCache.RestartFiscalModule(clientId); // its module leaves the cache and is disposed; without a configuration none is made again

    return StatusCode(StatusCodes.Status200OK);
  }

  /// <summary>
  /// returns a list of all fiscal module clients
  /// </summary>
  [Route("clients")]
  [HttpGet]
  public List<FiscalClient> GetClients()
  {
    return FiscalModuleManagement.GetClients();
  }

  /// <summary>
  /// validates the given object and returns a list of validation items (as is does not throw an validation exception)
  /// </summary>
  [Route("clients/validate")]
  [HttpPost]
  public List<ValidationError> ValidateClient([FromBody] FiscalClient client)
  {
    return client.Validate();
  }

  /// <summary>
  /// initializes the client without sending messages to cloud service
  /// </summary>
  [Route("clients/initialize")]
  [HttpPost]
  public FiscalResponse InitializeClient([FromBody] Document startDocument)
  {
    if (startDocument == null)
      throw new ArgumentNullException(nameof(startDocument));

    if (startDocument.UniqueClientId == Guid.Empty)
      throw new ArgumentException("UniqueClientId must not be empty");

    var module = FiscalModuleCache.GetTrustedFiscalModule(startDocument.UniqueClientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {startDocument.UniqueClientId} does not exist.");

    // the module refuses a start document of another type than its country's
    return module.InitializeClient(startDocument);
  }

  /// <summary>
  /// decommissions the client by sending a null receipt with end date
  /// </summary>
  [Route("clients/decommission")]
  [HttpPost]
  public FiscalResponse DecommissionClient([FromBody] Document endDocument)
  {
    if (endDocument == null)
      throw new ArgumentNullException(nameof(endDocument));

    if (endDocument.UniqueClientId == Guid.Empty)
      throw new ArgumentException("UniqueClientId must not be empty");

    if (endDocument.DocumentType != DocumentType.NullReceipt)
      throw new ArgumentOutOfRangeException(nameof(endDocument), "Document type of startDocument must be NullReceipt.");
    
    var module = FiscalModuleCache.GetTrustedFiscalModule(endDocument.UniqueClientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {endDocument.UniqueClientId} does not exist.");

    return module.DecommissionClient(endDocument);
  }

  /// <summary>
  /// Activates the global short id for the client
  /// </summary>
  [Route("clients/{clientId}/globalShortId")]
  [HttpPost]
  public string ActivateGlobalShortId([FromRoute] Guid clientId)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    return module.ActivateGlobalShortId();
  }

  #endregion

  [Route("clients/{clientId}/certificate")]
  [HttpPost]
  public void StoreExternalCertificate([FromRoute] Guid clientId, IFormFile pfxFile, [FromHeader] string pfxPassword, [FromQuery] bool overwrite = false, [FromQuery] string certificateId = null)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (pfxFile == null)
      throw new ArgumentNullException(nameof(pfxFile));

    if (string.IsNullOrEmpty(pfxPassword))
      throw new ArgumentNullException(nameof(pfxPassword));

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    module.ModulImplementation.StoreExternalCertificate(pfxFile.OpenReadStream(), pfxPassword, overwrite, certificateId);
  }

  [Route("clients/{clientId}/licenses/accessLicense")]
  [HttpGet]
  public bool HasAccessLicense([FromRoute] Guid clientId, [FromQuery] [Required] string accessLicenseId)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (string.IsNullOrEmpty(accessLicenseId))
      throw new ArgumentNullException(nameof(accessLicenseId));

    var client = FiscalModuleManagement.GetClient(clientId);
    if (client == null)
      throw new KeyNotFoundException($"Fiscal client with id {clientId} does not exist.");

    return ClientLicensingExtensions.HasAccessLicense(client, accessLicenseId);
  }

  [Route("clients/{clientId}/licenses/license")]
  [HttpGet]
  public bool HasLicense([FromRoute] Guid clientId, [FromQuery] [Required] string licenseId)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (string.IsNullOrEmpty(licenseId))
      throw new ArgumentNullException(nameof(licenseId));

    var client = FiscalModuleManagement.GetClient(clientId);
    if (client == null)
      throw new KeyNotFoundException($"Fiscal client with id {clientId} does not exist.");

    return ClientLicensingExtensions.HasLicense(client, licenseId);
  }
}
