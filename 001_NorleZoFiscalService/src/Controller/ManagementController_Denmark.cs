using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controller
{
    [Route("/api/v1/management/denmark")]
    [Authorize]

    public class ManagementController_Denmark : NorleZo.FiscalService.Base.Controllers.BaseController
    {
        public ManagementController_Denmark(ILogger<Base.Controllers.ManagementController_Austria> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Exports SAF-T for specific date range.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        /// <param name="userId">The SapCashierId to use (necessary header)</param>
        /// <param name="fromDate">Start date.</param>
        /// <param name="tillDate">End date.</param>
        [Route("{clientId}/saft")]
        [HttpGet]
        public Microsoft.AspNetCore.Mvc.FileStreamResult ExportSaft([FromRoute] Guid clientId,
                                                                    [FromQuery, Required] string userId,
                                                                    [FromQuery, Required] DateTime fromDate,
                                                                    [FromQuery, Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if(string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleDenmark fiscalModuleDenmark))
            {
                MemoryStream memStream = new MemoryStream();
                fiscalModuleDenmark.ExportSaft(memStream,
                                               userId,
                                               fromDate,
                                               tillDate,
                                               true);
                memStream.Seek(0, SeekOrigin.Begin);
                return new Microsoft.AspNetCore.Mvc.FileStreamResult(memStream, "application/octet-stream")
                {
                    FileDownloadName = $"SAF-T Cash Register_{fiscalModuleDenmark.FiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == Fiscalisation.Configuration.CompanyIdentification.IdentificationType.ClientIdentificationNumberCVR).Identification}_{DateTime.Now:yyyyMMddHHmmss}_1_1.xml"
                };
            }
            else
            {
                throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
            }
        }
    }
}
