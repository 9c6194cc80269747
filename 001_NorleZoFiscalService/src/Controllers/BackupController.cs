using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using System;
using System.Collections.Generic;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// Cloud backup, delete and restore for a single fiscal client, addressed by the client id in
    /// the route.
    /// </summary>
    [Route("/api/v1/backup")]
    public class BackupController : BaseController
    {
        public BackupController(ILogger<BackupController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
		/// Cloud Backup
        /// Takes a Backup of a specific fiscal client configuration and successful SignatureCreationDevice transactions in the cloud.
        /// The DateTime indicates the Age of the Backup and returns the Backup File Name
		/// </summary>
		[Route("{clientId}")]
		[HttpPost]
		public void CloudBackup([FromRoute] Guid clientId, [FromBody] string backupFile)
		{
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
			if (String.IsNullOrEmpty(backupFile)) throw new ArgumentNullException(nameof(backupFile));

			// Every action in this controller looks up the module with the same arguments. A null
			// result is treated as an unknown client and raises KeyNotFoundException.
			TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);

			if (module != null)
			{
				module.CloudBackup(backupFile);
			}
			else
			{
				throw new KeyNotFoundException("Client not found.");
			}
		}

        /// <summary>
		/// Cloud Backup Delete
        /// Deletes the Backup for a specific fiscal client of configuration and successful SignatureCreationDevice transactions in the cloud.
        /// The DateTime indicates the Age of the Backup and returns the Backup File Name
		/// </summary>
		[Route("{clientId}")]
		[HttpDelete]
		public void CloudBackupDelete([FromRoute] Guid clientId, [FromQuery] DateTime? backupDate)
		{
			// backupDate is optional. A null value is passed to CloudBackupDelete as is, and that
			// method decides what null selects.
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);

			if (module != null)
			{
				module.CloudBackupDelete(backupDate);
			}
			else
			{
				throw new KeyNotFoundException("Client not found");
			}
		}

        /// <summary>
		/// Cloud Restore
        /// Restores a Backup for a specific fiscal client including SignatureCreationDevice configuration and synchronisation in the cloud.
        /// The DateTime indicates the Age of the Backup to restore used in Backup Function
		/// </summary>
		[Route("{clientId}/restore")]
		[HttpPost]
		public void CloudRestore([FromRoute] Guid clientId, [FromBody] string destinationPath, [FromQuery] DateTime? backupDate = null)
		{
			// The POST on this route restores into destinationPath, which is taken from the body.
			// The GET on the same route calls the overload without a path.
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
			if (string.IsNullOrEmpty(destinationPath)) throw new ArgumentNullException(nameof(destinationPath));

			TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
			if (module != null)
			{
				module.CloudRestore(destinationPath, backupDate);
			}
			else
			{
				throw new KeyNotFoundException("Client not found.");
			}
		}

        /// <summary>
        /// Cloud Restore URL
        /// Restores a Backup for a specific fiscal client including fiscal module configuration and synchronisation in the cloud
        /// The DateTime indicates the Age of the Backup to restore used in Backup Function
		/// </summary>
		[Route("{clientId}/restore")]
		[HttpGet]
		public string CloudRestoreUrl([FromRoute] Guid clientId, [FromQuery] DateTime? backupDate = null)
		{
			// This action uses the CloudRestore overload that takes only the date and returns its
			// string result to the caller.
			if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));

			TrustedFiscalModule module = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
			if (module != null)
			{
				return module.CloudRestore(backupDate);
			}
			else
			{
				throw new KeyNotFoundException("Client not found.");
			}
		}
	}
}
