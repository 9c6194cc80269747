using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// This Controller handles commands and data related to the cloud synchronisation
    /// Data needs to be uploaded as soon as possible to the cloud to advance the signing context in a multi branch multi terminal scenario.
    /// </summary>
    [Route("/api/v1/cloudsync")]
    [Authorize]
    public class CloudSyncController : BaseController
    {
        public CloudSyncController(ILogger<CloudSyncController> logger, ITrustedFiscalModuleService fiscalModuleCache)
            : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Synchronizes all data from a cloud enabled fiscalmodule with the cloud
        /// </summary>
        /// <param name="clientId">Id of the client to sync</param>
        [Route("{clientId}/startSendingToCloud")]
        [HttpPost]
        public void StartSendingToCloud([FromRoute]Guid clientId)
        {
            // An empty id is rejected before any module lookup.
            if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

            // This action returns no status. Use isSyncRequired to see whether any files are still
            // waiting for upload.
            TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            module.UploadMissingFilesToCloud();
        }

        /// <summary>
        /// Is in cloud synchronisation required
        /// </summary>
        /// <param name="clientId">Id of the client to sync</param>
        [Route("{clientId}/isSyncRequired")]
        [HttpGet]
        public bool IsSyncRequried([FromRoute]Guid clientId)
        {
            if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

            TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId);

            if (module != null)
            {
                // A sync is required as soon as at least one file is waiting for upload. An empty
                // sequence yields false.
                return module.GetFilesToUploadToCloud().Any();
            }
            else
            {
                throw new KeyNotFoundException("Client not found");
            }
        }
    }
}
