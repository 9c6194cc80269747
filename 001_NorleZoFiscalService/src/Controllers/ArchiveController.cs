/*
 * Exposes two endpoints under /api/v1/archive/de/{clientId} for authenticated callers. These
 * endpoints pass archive uploads and downloads to a client's fiscal module. Each action first
 * validates its inputs. It then asks the base controller's GetFiscalModuleImplementation for the
 * client's module as a TrustedFiscalModuleNoFiscalisation. The archive call runs only when that
 * lookup succeeds; otherwise a KeyNotFoundException is thrown. Neither action returns a value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.NoFiscalisation;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using System;
using System.Collections.Generic;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/archive")]
    [Authorize]
    public class ArchiveController : BaseController
    {
        public ArchiveController(ILogger<ArchiveController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Uploads files and folders, including all files in subfolders to the Archive of Germany fiscalisation module
        /// </summary>
        /// <param name="clientId"><see cref="Guid"/> fo the client to upload files for</param>
        /// <param name="uploadFolders">List of paths that point to files or folders that should be uploaded</param>
        [Route("de/{clientId}")]
        [HttpPost]
        public void CloudArchiveUpload([FromRoute] Guid clientId, [FromBody] List<Fiscalisation.Model.UploadInfo> uploadFolders)
        {
            // An all-zero Guid is treated as an absent id and reported as a null argument.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (uploadFolders == null)
            {
                throw new ArgumentNullException(nameof(uploadFolders));
            }

            // An empty list is rejected apart from null, so the module is never asked to upload
            // nothing.
            if (uploadFolders.Count == 0)
            {
                throw new ArgumentException($"{nameof(uploadFolders)} must contain at least one {nameof(Fiscalisation.Model.UploadInfo)}.", nameof(uploadFolders));
            }

            // When the lookup returns false, control falls through to the KeyNotFoundException
            // below.
            if (GetFiscalModuleImplementation<TrustedFiscalModuleNoFiscalisation>(clientId, out TrustedFiscalModuleNoFiscalisation fiscalModuleImplementation))
            {
                fiscalModuleImplementation.CloudArchiveUploadGermany(uploadFolders);
                // Returning here keeps the not-found throw below from running after a successful
                // upload.
                return;
            }

            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }

        /// <summary>
        /// Downloads data from the cloud Archive of Germany API
        /// </summary>
        [Route("de/{clientId}")]
        [HttpGet]
        public void CloudArchiveDownload([FromRoute] Guid clientId, [FromQuery] DateTime fromDate, [FromQuery] DateTime tillDate, [FromQuery] string destinationFolder)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // Only the folder is checked. Missing fromDate or tillDate query values bind as
            // default(DateTime), and nothing requires fromDate to precede tillDate.
            if (string.IsNullOrEmpty(destinationFolder))
            {
                throw new ArgumentNullException(nameof(destinationFolder));
            }

            if (GetFiscalModuleImplementation<TrustedFiscalModuleNoFiscalisation>(clientId, out TrustedFiscalModuleNoFiscalisation fiscalModuleImplementation))
            {
                fiscalModuleImplementation.CloudArchiveDownloadGermany(fromDate, tillDate, destinationFolder);
                return;
            }

            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
    }
}
