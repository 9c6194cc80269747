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
using NorleZo.FiscalService.Models.Api;

namespace NorleZo.FiscalService.Controller;

[Route("/api/v1/management")]
public class ManagementController : BaseController
{
  private readonly FiscalModuleManagement _fiscalModuleManagement;
  private readonly CloudService _cloudService;

  public ManagementController(ILogger<ManagementController> logger, FileConfigurationProvider fileConfigurationProvider, TrustedFiscalModuleService fiscalModuleCache, AppSettings appSettings, CloudService cloudService) : base(logger, fiscalModuleCache)
  {
    if (fileConfigurationProvider == null) throw new ArgumentNullException(nameof(fileConfigurationProvider));

    _fiscalModuleManagement = new FiscalModuleManagement(logger, fileConfigurationProvider, "", appSettings?.ProxyConfiguration);
    _cloudService = cloudService;
  }

  #region fiscal client config

  /// <summary>
  /// create a new fiscal module client with given settings
  /// </summary>
  /// <param name="client">fiscal module client settings to be created</param>
  [Route("clients")]
  [HttpPut]
  public void CreateClient([FromBody] FiscalClient client)
  {
    _fiscalModuleManagement.CreateClient(client);
  }

  /// <summary>
  /// Updates a client with given settings
  /// </summary>
  /// <param name="client">client settings to be updated</param>
  [Route("clients")]
  [HttpPost]
  public void UpdateClient([FromBody] CreateClientWithCloudData client)
  {
    if (client == null)
      throw new ArgumentNullException(nameof(client));

    FiscalModuleCache.UpdateClient(client.FiscalClient, client.CloudApiKey, client.CloudApiSecret);
  }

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

    return _fiscalModuleManagement.CreateClientByCloud(companyIdentification, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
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

    return _fiscalModuleManagement.CreateClientByCloud(licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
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

    if (_fiscalModuleManagement.ClientExists(clientId) == false)
      return NotFound();

    FiscalClient fiscalClient = _fiscalModuleManagement.UpdateClientByCloud(clientId, cloudApiKey, cloudApiSecret);
    if (fiscalClient != null)
    {
      FiscalModuleCache.RestartFiscalModule(fiscalClient.UniqueClientId, cloudApiKey, cloudApiSecret);
    }

    return Ok();
  }

  /// <summary>
  /// create a new fiscal module client using cloud information with initial licenses
  /// </summary>
  /// <param name="data">Data for new client</param>
  /// <returns>client id</returns>
  [Route("clients/withCloud")]
  [HttpPost]
  public Guid CreateClientWithCloud([FromBody] CreateClientWithCloudData data)
  {
    if (data == null)
      throw new ArgumentNullException(nameof(data));

    if (data.FiscalClient == null)
      throw new ArgumentNullException(nameof(FiscalClient));

    if (data.Licenses == null || data.Licenses.Count == 0)
      throw new ArgumentNullException(nameof(data.Licenses));

    if (string.IsNullOrEmpty(data.CloudApiKey))
      throw new ArgumentNullException(nameof(data.CloudApiKey));
    if (string.IsNullOrEmpty(data.CloudApiSecret))
      throw new ArgumentNullException(nameof(data.CloudApiSecret));

    return _fiscalModuleManagement.CreateClientWithCloud(data.FiscalClient, data.Licenses, data.CloudApiKey, data.CloudApiSecret);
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

    FiscalClient client = _fiscalModuleManagement.GetClient(clientId);
    if (client != null)
    {
      client.LicenseKey = newLicense;
    }

    _fiscalModuleManagement.UpdateClient(client);
  }

  /// <summary>
  /// Start or stop cloud message queue processing
  /// </summary>
  [Route("cloud/queue")]
  [HttpHead]
  public void CloudMessageQueueCommand([FromQuery] [Required] string command)
  {
    if (string.IsNullOrEmpty(command))
    {
      throw new ArgumentNullException(nameof(command));
    }

    switch (command.ToUpper())
    {
      case "START":
        _cloudService.StopQueueProcessing = false;
        _cloudService.StartQueueProcessing();
        break;
      case "STOP":
        _cloudService.StopQueueProcessing = true;
        break;
      default:
        throw new ArgumentOutOfRangeException(nameof(command), "Command must be 'start' or 'stop'.");
    }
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
    return _fiscalModuleManagement.GetClient(clientId);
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

    List<FiscalClient> clients = _fiscalModuleManagement.GetClients();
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

    List<FiscalClient> clients = _fiscalModuleManagement.GetClients();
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
    _fiscalModuleManagement.DeleteClient(clientId);

    return StatusCode(200);
  }

  /// <summary>
  /// returns a list of all fiscal module clients
  /// </summary>
  [Route("clients")]
  [HttpGet]
  public List<FiscalClient> GetClients()
  {
    return _fiscalModuleManagement.GetClients();
  }

  /// <summary>
  /// validates the given object and returns a list of validation items (as is does not throw an validation exception)
  /// </summary>
  [Route("clients/validate")]
  [HttpPost]
  public List<ValidationError> ValidateClient([FromBody] FiscalClient client)
  {
    return client.Validate(includeDebugMessages: false);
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

    if (startDocument.DocumentType != Document.DocumentTypeEnum.NullReceipt)
      throw new ArgumentOutOfRangeException(nameof(startDocument), "Document type of startDocument must be NullReceipt.");

    var module = FiscalModuleCache.GetTrustedFiscalModule(startDocument.UniqueClientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {startDocument.UniqueClientId} does not exist.");

    return module.InitializeClient(startDocument);
  }

  /// <summary>
  /// migrates the client from an external API using the given serviceUrl
  /// </summary>
  /// <param name="serviceUrl">Protocol and host info of API (e.g. http://localhost:7081/api/v1/migration). If the route is obsolete use /migrate instead.</param>
  /// <param name="param1">parameter for the service call (right after the URL and on the first position)</param>
  /// <param name="param2">parameter for the service call (right after the URL and on the second position)</param>
  /// <param name="param3">parameter for the service call (right after the URL and on the third position)</param>
  /// <param name="param4">parameter for the service call (right after the URL and on the fourth position)</param>
  /// <param name="param5">parameter for the service call (right after the URL and on the fifth position)</param>
  [Route("clients/migrate/{clientId}")]
  [HttpPost]
  public void MigrateClient([FromRoute] Guid clientId, [FromQuery] [Required] string serviceUrl, [FromQuery] string param1 = null, [FromQuery] string param2 = null, [FromQuery] string param3 = null,
    [FromQuery] string param4 = null, [FromQuery] string param5 = null)
  {
    if (string.IsNullOrEmpty(serviceUrl))
      throw new ArgumentNullException(nameof(serviceUrl));
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    module.MigrateClient(serviceUrl, param1, param2, param3, param4, param5);
  }

  /// <summary>
  /// migrates the client from a given export file
  /// </summary>
  /// <param name="importFile">Filename of export file</param>
  /// <param name="param1">parameter for the import (on the first position)</param>
  /// <param name="param2">parameter for the import (on the second position)</param>
  /// <param name="param3">parameter for the import (on the third position)</param>
  /// <param name="param4">parameter for the import (on the fourth position)</param>
  /// <param name="param5">parameter for the import (on the fifth position)</param>
  [Route("clients/migrate/{clientId}/file")]
  [HttpPost]
  public void MigrateClientByFile([FromRoute] Guid clientId, [FromQuery] [Required] string importFile, [FromQuery] string param1 = null, [FromQuery] string param2 = null, [FromQuery] string param3 = null,
    [FromQuery] string param4 = null, [FromQuery] string param5 = null)
  {
    if (string.IsNullOrEmpty(importFile))
      throw new ArgumentNullException(nameof(importFile));
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (File.Exists(importFile) == false)
      throw new FileNotFoundException("File '" + importFile + "' not found.", importFile);

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    module.MigrateClientFile(importFile, param1, param2, param3, param4, param5);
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

    if (endDocument.DocumentType != Document.DocumentTypeEnum.NullReceipt)
      throw new ArgumentOutOfRangeException(nameof(endDocument), "Document type of startDocument must be NullReceipt.");
    
    var module = FiscalModuleCache.GetTrustedFiscalModule(endDocument.UniqueClientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {endDocument.UniqueClientId} does not exist.");

    return module.DecommissionClient(endDocument);
  }

  /// <summary>
  /// Uploads a support package for the NorleZo technical support
  /// </summary>
  [Route("clients/{clientId}/supportPackage")]
  [HttpPut]
  public void UploadSupportPackage([FromRoute] Guid clientId)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    var module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
    if (module == null)
      throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

    module.UploadSupportPackage("");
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

  #region Recovery

  [Route("clients/recovery/{clientId}/backup")]
  [HttpGet]
  public void BackupClient([FromRoute] Guid clientId, [FromQuery] string filename, [FromQuery] bool removeClient = false)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (string.IsNullOrEmpty(filename))
      throw new ArgumentNullException(nameof(filename));

    _fiscalModuleManagement.BackupClient(clientId, filename, _cloudService, removeClient);
  }

  [Route("clients/recovery/restore")]
  [HttpPost]
  public Guid RestoreClient([FromQuery] string filename, [FromQuery] bool overWrite = false)
  {
    if (string.IsNullOrEmpty(filename))
      throw new ArgumentNullException(nameof(filename));

    if (File.Exists(filename) == false)
      throw new FileNotFoundException("File '" + filename + "' not found.", filename);

    return _fiscalModuleManagement.RestoreClient(filename, _cloudService, overWrite);
  }

  [Route("clients/recovery/restoreByCloud")]
  [HttpPost]
  public Guid RestoreClientByCloud([FromQuery] CompanyIdentification companyIdentification, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey,
    [FromBody] string cloudApiSecret)
  {
    if (companyIdentification == null)
      throw new ArgumentNullException(nameof(companyIdentification));

    if (string.IsNullOrEmpty(storeNumber))
      throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

    if (string.IsNullOrEmpty(terminalNumber))
      throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));

    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    var clientId = _fiscalModuleManagement.RestoreClientByCloud(companyIdentification, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
    FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);

    return clientId;
  }

  [Route("clients/recovery/restoreByCloud/id")]
  [HttpPost]
  public Guid RestoreClientByCloud([FromQuery] Guid licenseConsumerId, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey,
    [FromBody] string cloudApiSecret)
  {
    if (licenseConsumerId == Guid.Empty)
      throw new ArgumentNullException(nameof(licenseConsumerId));

    if (string.IsNullOrEmpty(storeNumber))
      throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

    if (string.IsNullOrEmpty(terminalNumber))
      throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

    if (string.IsNullOrEmpty(cloudApiKey))
      throw new ArgumentNullException(nameof(cloudApiKey));

    if (string.IsNullOrEmpty(cloudApiSecret))
      throw new ArgumentNullException(nameof(cloudApiSecret));

    var clientId = _fiscalModuleManagement.RestoreClientByCloud(licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);
    FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);

    return clientId;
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

    var client = _fiscalModuleManagement.GetClient(clientId);
    if (client == null)
      throw new KeyNotFoundException($"Fiscal client with id {clientId} does not exist.");

    return ClientLicensing.HasAccessLicense(client, accessLicenseId);
  }

  [Route("clients/{clientId}/licenses/license")]
  [HttpGet]
  public bool HasLicense([FromRoute] Guid clientId, [FromQuery] [Required] string licenseId)
  {
    if (clientId == Guid.Empty)
      throw new ArgumentNullException(nameof(clientId));

    if (string.IsNullOrEmpty(licenseId))
      throw new ArgumentNullException(nameof(licenseId));

    var client = _fiscalModuleManagement.GetClient(clientId);
    if (client == null)
      throw new KeyNotFoundException($"Fiscal client with id {clientId} does not exist.");

    return ClientLicensing.HasLicense(client, licenseId);
  }
}
