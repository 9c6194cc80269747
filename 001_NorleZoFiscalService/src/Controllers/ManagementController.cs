using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using NorleZo.FiscalService.Base.Models.Api;
using NorleZo.Fiscalisation.Cloud;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// Enables managing of the fiscal service
    /// </summary>
    /// 
    [Route("/api/v1/management")]
    public class ManagementController : Base.Controllers.ManagementController
    {

        /// <summary>
        /// Extends the base ManagementController. The injected CloudService is used both for queue
        /// control and for backup and restore.
        /// </summary>
        public ManagementController(ILogger<ManagementController> logger, ConfigurationProviderBase configurationProvider, ITrustedFiscalModuleService fiscalModuleCache, IAppSettings appSettings, CloudService cloudService, IClientStatusReporter clientStatusReporter) : base(logger, configurationProvider, fiscalModuleCache, appSettings, cloudService, clientStatusReporter)
        {
        }

        /// <summary>
        /// Creates a new fiscalisation client config in the local fiscalservice folder
        /// </summary>
        /// <param name="client"></param>
        [Route("clients")]
        [HttpPut]
        public void CreateClient([FromBody]FiscalClient client)
        {
            // The body is passed on without any checks here. Validation of the client is left to
            // FiscalModuleManagement.
            FiscalModuleManagement.CreateClient(client);
        }

        /// <summary>
        /// Updates a fiscalisation client config for a given client id
        /// </summary>
        /// <param name="client"></param>
        [Route("clients")]
        [HttpPost]
        public void UpdateClient([FromBody]CreateClientWithCloudData client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // The cloud key and secret go into the cache update together with the client data.
            // Neither is checked here, unlike in CreateClientWithCloud.
            FiscalModuleCache.UpdateClient(client.FiscalClient, client.CloudApiKey, client.CloudApiSecret);
        }

        /// <summary>
        /// Starts and stops the communication with the cloud message queue
        /// </summary>
        /// <param name="command"></param>
        [Route("cloud/queue")]
        [HttpHead]
        public void CloudMessageQueueCommand([FromQuery]string command)
        {
            if (string.IsNullOrEmpty(command)) throw new ArgumentNullException(nameof(command));

            // Matching is case-insensitive through ToUpper, so "start", "Start" and "START" all
            // select the same branch.
            switch (command.ToUpper())
            {
                case "START":
                    // The stop flag is cleared first so that an earlier STOP no longer holds when
                    // processing starts.
                    CloudService.StopQueueProcessing = false;
                    CloudService.StartQueueProcessing();
                    break;
                case "STOP":
                    // STOP only sets the flag. Nothing else is called here.
                    CloudService.StopQueueProcessing = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(command), "Command must be 'start' or 'stop'.");
            }
        }

        /// <summary>
        /// Creates a fiscalisation client that is connected to the cloud
        /// </summary>
        /// <param name="data">Label and discription to be shown in the cloud management</param>
        /// <returns>New Client guid</returns>
        [Route("clients/withCloud")]
        [HttpPost]
        public Guid CreateClientWithCloud([FromBody]CreateClientWithCloudData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (data.FiscalClient == null)
                throw new ArgumentNullException(nameof(data.FiscalClient));

            // An empty license list is rejected with the same ArgumentNullException as a null
            // list.
            if (data.Licenses == null || data.Licenses.Count == 0)
                throw new ArgumentNullException(nameof(data.Licenses));

            if (string.IsNullOrEmpty(data.CloudApiKey))
                throw new ArgumentNullException(nameof(data.CloudApiKey));

            if (string.IsNullOrEmpty(data.CloudApiSecret))
                throw new ArgumentNullException(nameof(data.CloudApiSecret));

            // Returns the id of the client that has just been created.
            return FiscalModuleManagement.CreateClientWithCloud(data.FiscalClient, data.Licenses, data.CloudApiKey, data.CloudApiSecret);
        }

        #region management
        /// <summary>
        /// Migrate client
        /// Converts a fiscal client from one implementation type (signing device) to another as long as the same invoice license type is used.
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <param name="param1">Parameter 1</param>
        /// <param name="param2">Parameter 2</param>
        /// <param name="param3">Parameter 3</param>
        /// <param name="param4">Parameter 4</param>
        /// <param name="param5">Parameter 5</param>
        /// <param name="serviceUrl">If Parameter</param>
        [Route("clients/migrate/{clientId}")]
        [HttpPost]
        public void MigrateClient(
            [FromRoute]Guid clientId,
            [FromQuery, Required] string serviceUrl,
            [FromQuery] string param1 = null,
            [FromQuery] string param2 = null,
            [FromQuery] string param3 = null,
            [FromQuery] string param4 = null,
            [FromQuery] string param5 = null)
        {
            if (string.IsNullOrEmpty(serviceUrl))
                throw new ArgumentNullException(nameof(serviceUrl));

            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            // Here an unknown client raises InvalidOperationException, not the
            // KeyNotFoundException used in the other controllers.
            if (module == null)
                throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

            module.MigrateClient(serviceUrl, param1, param2, param3, param4, param5);
        }

        /// <summary>
        /// Migrate client
        /// Converts a fiscal client from one implementation type (signing device) to another as long as the same invoice license type is used.
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <param name="param1">Parameter 1</param>
        /// <param name="param2">Parameter 2</param>
        /// <param name="param3">Parameter 3</param>
        /// <param name="param4">Parameter 4</param>
        /// <param name="param5">Parameter 5</param>
        /// <param name="importFile">Filename of a fiscalsettings.json</param>
        [Route("clients/migrate/{clientId}/file")]
        [HttpPost]
        public void MigrateClientByFile(
            [FromRoute]Guid clientId,
            [FromQuery, Required]string importFile,
            [FromQuery]string param1 = null,
            [FromQuery]string param2 = null,
            [FromQuery]string param3 = null,
            [FromQuery]string param4 = null,
            [FromQuery]string param5 = null)
        {
            if (string.IsNullOrEmpty(importFile))
                throw new ArgumentNullException(nameof(importFile));

            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // importFile is resolved on the service host's file system. A path that is not rooted
            // is taken relative to the process's current directory.
            if (!System.IO.File.Exists(importFile))
                throw new FileNotFoundException($"File '{importFile}' not found.", importFile);

            TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (module == null)
                throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

            module.MigrateClientFile(importFile, param1, param2, param3, param4, param5);
        }

        /// <summary>
        /// Upload support package
        /// Uploads a support package for a specific fiscal client
        /// </summary>
        [Route("clients/{clientId}/supportPackage")]
        [HttpPut]
        public void UploadSupportPackage([FromRoute]Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId);

            if (module == null)
                throw new InvalidOperationException($"Fiscal client with id {clientId} does not exist.");

            module.UploadSupportPackage("");
        }
        #endregion

        #region backup
        /// <summary>
        /// Backup client
        /// Does a backup of an fiscal module specific settings, such as Client Information, Configuration, Signature Device Settings and SCU DE synchronised documents to the backup folder and creates a ZIP archive
        /// </summary>
        /// <param name="clientId">ClientId</param>
        /// <param name="filename">ZIP File name</param>
        /// <param name="removeClient">Flag to indicate if a fiscal client should be removed after backup, true indicates a client should be removed</param>
        [HttpGet]
        [Route("clients/recovery/{clientId}/backup")]
        public void BackupClient([FromRoute] Guid clientId, [FromQuery] string filename, [FromQuery] bool removeClient = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            // The restart runs only after BackupClient returns. If the backup throws, the client
            // is not restarted.
            FiscalModuleManagement.BackupClient(clientId, filename, CloudService, removeClient);
            if (removeClient)
            {
                FiscalModuleCache.RestartFiscalModule(clientId);
            }
        }

        /// <summary>
        /// Restore client
        /// Restores an fiscal client from backup folder zip archive for a specific ZIP file name to a new ClientID
        /// </summary>
        /// <param name="filename">ZIP File name</param>
        /// <param name="overWrite">In case there exists a client with the file clientId false will create a new Client and actually restore, true will delete the older client and recreate it.</param>
        /// <returns>
        /// ClientId Newly created ClientID
        /// </returns>
        [HttpPost]
        [Route("clients/recovery/restore")]
        public Guid RestoreClient([FromQuery] string filename, [FromQuery] bool overWrite = false)
        {
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            // Checking the file here makes a wrong path fail with FileNotFoundException before
            // FiscalModuleManagement is called.
            if (!System.IO.File.Exists(filename))
                throw new FileNotFoundException("File '" + filename + "' not found.", filename);

            return FiscalModuleManagement.RestoreClient(filename, CloudService, overWrite);
        }

        /// <summary>
        /// Restore Client by Cloud
        /// Restores a fiscal client from the cloud for a given tupel of company, store and terminal number to a new ClientID
        /// </summary>
        /// <param name="companyIdentification">Company</param>
        /// <param name="storeNumber">Store</param>
        /// <param name="terminalNumber">Terminal</param>
        /// <param name="cloudApiKey">Cloud Api Key</param>
        /// <param name="cloudApiSecret">Cloud Api Secret</param>
        /// <returns>ClientId Newly created ClientID</returns>
        [HttpPost]
        [Route("clients/recovery/restoreByCloud")]
        public Guid RestoreClientByCloud([FromQuery] CompanyIdentification companyIdentification, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey, [FromBody] string cloudApiSecret)
        {
            // There are two RestoreClientByCloud overloads on different routes. This one
            // identifies the client by CompanyIdentification, the other by license consumer Guid.
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            // Missing store or terminal numbers raise ArgumentException. Missing key or secret
            // raise ArgumentNullException, even when the value is only empty.
            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException($"Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException($"Value cannot be null or empty.", nameof(terminalNumber));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            // The secret comes from the body, while the key, store and terminal come from the
            // query string.
            Guid clientId = FiscalModuleManagement.RestoreClientByCloud(companyIdentification, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);

            // add API-Key to FiscalService to ensure cloud communication
            FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);

            return clientId;
        }

        /// <summary>
        /// Restore Client by Cloud
        /// Restores a fiscal client from the cloud for a given tupel of company, store and terminal number to a new ClientID
        /// </summary>
        /// <param name="licenseConsumerId">Client ID</param>
        /// <param name="storeNumber">Store</param>
        /// <param name="terminalNumber">Terminal</param>
        /// <param name="cloudApiKey">Cloud Api Key</param>
        /// <param name="cloudApiSecret">Cloud Api Secret</param>
        /// <returns>ClientId Newly created ClientID</returns>
        [HttpPost]
        [Route("clients/recovery/restoreByCloud/id")]
        public Guid RestoreClientByCloud([FromQuery] Guid licenseConsumerId, [FromQuery] string storeNumber, [FromQuery] string terminalNumber, [FromQuery] string cloudApiKey, [FromBody] string cloudApiSecret)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException(nameof(licenseConsumerId));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException($"Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException($"Value cannot be null or empty.", nameof(terminalNumber));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            Guid clientId = FiscalModuleManagement.RestoreClientByCloud(licenseConsumerId, storeNumber, terminalNumber, cloudApiKey, cloudApiSecret);

            // add API-Key to FiscalService to ensure cloud communication
            FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret);

            return clientId;
        }
        #endregion

        #region Cloud Diagnostics
        /// <summary>
        /// Move Client to new Cloud Management API Key and Secret
        /// </summary>
        /// <param name="clientId">Client ID</param>
        [HttpPost]
        [Route("clients/{clientId}/moveToCloud")]
        public string MoveClientToCloudFiscalisation([FromRoute]Guid clientId, [FromQuery]string cloudApiKey, [FromBody]string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // This lookup passes the request's key and secret together with true, unlike the
            // lookups that pass none of these. Neither credential is checked for emptiness before
            // the call.
            TrustedFiscalModule client = FiscalModuleCache.GetTrustedFiscalModule(clientId, cloudApiKey, cloudApiSecret, true);

            if (client == null)
                throw new KeyNotFoundException("Client not found.");

            return client.MoveClientToCloudFiscalisation();
        }
        #endregion
    }
}
