/*
 * Serves eKasa data of a Slovak client as ZIP downloads: the files sent to the authority,
 * optionally limited by date, and the module's WORM data export. Both actions resolve the client's
 * TrustedFiscalModuleSlovakia through the base controller and pass a write action to a shared
 * helper. The helper runs that action against a fresh memory stream, rewinds it and wraps it as
 * eKasa.zip. An action that finds nothing throws before any result exists, so the caller gets an
 * error instead of an empty archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Slovakia;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/slovakia")]
    [Authorize]
    public class ManagementController_Slovakia : BaseController
    {
        public ManagementController_Slovakia(ILogger<ManagementController_Slovakia> logger, ITrustedFiscalModuleService fiscalModuleCache)
            : base(logger, fiscalModuleCache)
        {
        }
        
        [HttpGet]
        [Route("{clientId}/eKasa")]
        public FileStreamResult GetEKasaFile([FromRoute] Guid clientId, [FromQuery] DateTime? fromDate, [FromQuery] DateTime? tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSlovakia fiscalModuleSlovakia))
            {
                return _CreateFileStreamResult(memoryStream =>
                {
                    // A null fromDate or tillDate is passed to the module unchanged. A count of 0
                    // becomes an error rather than an empty ZIP.
                    int fileCount = fiscalModuleSlovakia.GetFilesSentToAuthority(memoryStream, fromDate, tillDate);
                    if (fileCount == 0)
                    {
                        throw new KeyNotFoundException("No data found.");
                    }
                });
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// retrieve the files in eKasa format.
        /// </summary>
        /// <param name="clientId">The id of the client</param>
        /// <returns>Returns a file with the latest eKasa data of the fiscal module.</returns>
        [HttpGet]
        [Route("{clientId}/export")]
        public FileStreamResult ExportWormData([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleSlovakia fiscalModuleSlovakia))
            {
                return _CreateFileStreamResult(memoryStream =>
                {
                    // ExportWormData returns false when it wrote nothing.
                    bool hasData = fiscalModuleSlovakia.ExportWormData(memoryStream);
                    if (!hasData)
                    {
                        throw new KeyNotFoundException("No data found.");
                    }
                });
            }
            
            throw new KeyNotFoundException("Client not found.");
        }
        
        /// <summary>
        /// Exceptions from streamAction propagate unchanged, so the KeyNotFoundException thrown by
        /// either action reaches the caller.
        /// </summary>
        private FileStreamResult _CreateFileStreamResult(Action<MemoryStream> streamAction)
        {
            if (streamAction == null)
            {
                throw new ArgumentNullException(nameof(streamAction));
            }

            MemoryStream memoryStream = new MemoryStream();
            streamAction(memoryStream);

            // Rewinds after writing so the response starts at the first byte instead of the end.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return new FileStreamResult(memoryStream, "application/zip")
            {
                FileDownloadName = "eKasa.zip"
            };
        }
    }
}
