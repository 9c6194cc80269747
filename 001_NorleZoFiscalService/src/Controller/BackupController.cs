using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controller
{
    [Route("/api/v1/backup")]
    public class BackupController : BaseController
    {
        public BackupController(ILogger<BackupController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Create a backup of archives
        /// </summary>
        /// <param name="clientId">The client to use</param>
        /// <param name="backupFile">The Backup file to create (not dest folder!)</param>

        [Route("{clientId}")]
        [HttpPost]
        public void CloudBackup([FromRoute]Guid clientId, [FromBody]string backupFile)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // backupFile names the file to create, not a folder; an empty value is treated as
            // missing.
            if (string.IsNullOrEmpty(backupFile))
            {
                throw new ArgumentNullException(nameof(backupFile));
            }

            // The two trailing arguments are always empty strings in this controller. A null
            // result means no module exists for this client.
            TrustedFiscalModule tfm = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
            if (tfm != null)
            {
                tfm.CloudBackup((backupFile));
            }
            else
            {
                throw new KeyNotFoundException("Client not found.");
            }
        }

        /// <summary>
        /// Deletes the backup for specific date (or all backups if backupDate is not set)
        /// </summary>
        /// <param name="clientId">The client to use</param>
        /// <param name="backupDate">the backup date (optional, when not set all backups will be deleted)</param>
        [Route("{clientId}")]
        [HttpDelete]
        public void CloudBackupDelete([FromRoute]Guid clientId, [FromQuery]DateTime? backupDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // A null backupDate is passed on unchanged, which the summary defines as deleting
            // every backup for the client.
            TrustedFiscalModule tfm = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
            if (tfm != null)
            {
                tfm.CloudBackupDelete(backupDate);
            }
            else
            {
                throw new KeyNotFoundException("Client not found");
            }
        }

        /// <summary>
        /// Restore the backup to specific path. 
        /// </summary>
        /// <param name="clientId">The client to use</param>
        /// <param name="destinationPath">the destination path (the file will have a generated name!)</param>
        /// <param name="backupDate">the backup date to use (optional - when not set latest backup will be downloaded)</param>
        [Route("{clientId}/restore")]
        [HttpPost]
        public void CloudRestore([FromRoute]Guid clientId, [FromBody]string destinationPath, [FromQuery]DateTime? backupDate = null)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentNullException(nameof(destinationPath));
            }

            // The module chooses the file name inside destinationPath. A null backupDate selects
            // the latest backup.
            TrustedFiscalModule tfm = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
            if (tfm != null)
            {
                tfm.CloudRestore(destinationPath, backupDate);
                // This return means the throw below is reached only when no module was found.
                return;
            }
            throw new KeyNotFoundException("Client not found.");
        }

        /// <summary>
        /// Returns the URL to download the backup for specific date (or "latest" when date is not set).
        /// </summary>
        /// <param name="clientId">The client to use</param>
        /// <param name="backupDate">the backup date to use (optional - when not set url for latest backup will be returned)</param>
        [Route("{clientId}/restore")]
        [HttpGet]
        public string CloudRestoreUrl([FromRoute] Guid clientId,
                                      [FromQuery] DateTime? backupDate = null)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule tfm = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "");
            if (tfm != null)
            {
                // This shares its route with the POST restore. GET returns a URL and writes
                // nothing to disk.
                return tfm.CloudRestore(backupDate);
            }
            throw new KeyNotFoundException("Client not found.");
        }
    }
}
