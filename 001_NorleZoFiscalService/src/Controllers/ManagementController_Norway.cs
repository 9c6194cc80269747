/*
 * Serves a SAF-T Cash Register export for one Norwegian client as a ZIP download. The request
 * resolves the client's TrustedFiscalModuleNorway through the base controller and has the module
 * write the whole export into a memory stream. Results above the upload limit are rejected.
 * Otherwise the stream is returned under a file name built from the organization number and the
 * current local time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Norway;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/norway")]
    [Authorize]
    public class ManagementController_Norway : BaseController
    {
        // Altinn "SAF-T Kassasystem" caps a single upload at 200 MB.
        private const Int64 AltinnMaxUploadBytes = 209715200/*200 MB*/;

        public ManagementController_Norway(ILogger<ManagementController_Norway> logger, ITrustedFiscalModuleService fiscalModuleCache)
            : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Exports the fiscal receipts of a client in SAF-T Cash Register format.
        /// </summary>
        /// <param name="clientId">The id of the client</param>
        /// <param name="userId">User id to use in the SAF-T export</param>
        /// <param name="fromDate">Start date for exporting, date not include in export</param>
        /// <param name="tillDate">End date for exporting, date not include in export</param>
        /// <returns>A ZIP file export</returns>
        [Route("{clientId}/saft")]
        [HttpGet]
        public FileStreamResult ExportSaft([FromRoute] Guid clientId, [FromQuery, Required] String userId, [FromQuery, Required] DateTime fromDate, [FromQuery, Required] DateTime tillDate)
        {
            // Both checks run before the module lookup, so a malformed request is rejected without
            // touching the fiscal module cache.
            if(clientId == Guid.Empty)
            {
                throw new ArgumentException("Client id must not be empty.", nameof(clientId));
            }
            if(string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            if (GetFiscalModuleImplementation<TrustedFiscalModuleNorway>(clientId, out TrustedFiscalModuleNorway fiscalModule))
            {
                // The full export is held in memory, which is what lets its size be checked before
                // anything is sent.
                MemoryStream memoryStream = new MemoryStream();
                fiscalModule.ExportSaft(memoryStream, userId, fromDate, tillDate, false);

                // 209715200 bytes is 200 × 1024 × 1024. The message sizes use integer division, so
                // a 220,000,000-byte export reports 209 MB.
                if (memoryStream.Length > AltinnMaxUploadBytes)
                {
                    long exportLength = memoryStream.Length;
                    // The stream is disposed here because, on this path, it never reaches a result
                    // that would release it.
                    memoryStream.Dispose();
                    throw new InvalidOperationException($"The export for {fromDate:yyyy-MM-dd}..{tillDate:yyyy-MM-dd} is {exportLength / 1024 / 1024} MB, " +
                                                        $"which exceeds the {AltinnMaxUploadBytes / 1024 / 1024} MB per-file limit of the Altinn " +
                                                        "\"SAF-T Kassasystem\" upload. Export the period in shorter parts.");
                }

                // Writing left the position at the end; without rewinding, the download would be
                // empty.
                memoryStream.Seek(0, SeekOrigin.Begin);
                // If no organization number is found, the file name gets an empty segment between
                // its two underscores.
                string identification = fiscalModule.FiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.OrganizationIdentificationNumber)?.Identification ?? "";
                // The result takes ownership of the stream and disposes it after the response is
                // written.
                return new FileStreamResult(memoryStream, "application/zip")
                {
                    FileDownloadName = $"SAF-T Cash Register_{identification}_{DateTime.Now:yyyyMMddHHmmss}.zip"
                };
            }

            // Reached when the base lookup finds no Norwegian module for the id.
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
    }
}
