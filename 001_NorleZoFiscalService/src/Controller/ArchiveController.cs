/*
 * Exposes two authorized endpoints under /api/v1/archive/de/{clientId}: one uploads folders to a
 * client's cloud archive and one downloads a date range from it. Each action checks its arguments,
 * then asks the base controller's GetFiscalModuleImplementation to resolve the client id to a
 * TrustedFiscalModuleNoFiscalisation and hands the work to it. If the client cannot be resolved as
 * that type, a KeyNotFoundException is thrown. Neither action returns content.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.Fiscalisation.Model;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controller
{
    [Route("/api/v1/archive")]
    [Authorize]
    public class ArchiveController : BaseController
    {
        public ArchiveController(ILogger<ArchiveController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Upload Cloud Archive (Deutschland)
        /// </summary>
        [Route("de/{clientId}")]
        [HttpPost]
        public void CloudArchiveUpload([FromRoute]Guid clientId, [FromBody]List<UploadInfo> uploadFolders)
        {
            // An empty Guid is treated as a missing value, so the exception is
            // ArgumentNullException rather than ArgumentException.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (uploadFolders == null)
            {
                throw new ArgumentNullException(nameof(uploadFolders));
            }
            else if(uploadFolders.Count == 0)
            {
                // A null list and an empty list raise different exception types, so a caller can
                // tell a missing body from one with no entries.
                throw new ArgumentException("uploadFolders must contain at least one UploadInfo.", nameof(uploadFolders));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleNoFiscalisation fiscalModuleGermany))
            {
                fiscalModuleGermany.CloudArchiveUploadGermany(uploadFolders);
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }

        /// <summary>
        /// Download Cloud Archive (Deutschland)
        /// </summary>
        [Route("de/{clientId}")]
        [HttpGet]
        public void CloudArchiveDownload([FromRoute]Guid clientId, [FromQuery]DateTime fromDate, [FromQuery] DateTime tillDate, [FromQuery] string destinationFolder)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // Only the destination folder is checked here; fromDate and tillDate go to the module
            // as bound, and their order is not compared.
            if (string.IsNullOrEmpty(destinationFolder))
            {
                throw new ArgumentNullException(nameof(destinationFolder));
            }
            
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleNoFiscalisation fiscalModuleGermany))
            {
                fiscalModuleGermany.CloudArchiveDownloadGermany(fromDate, tillDate, destinationFolder);
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }
    }
}
