using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService.Controllers;

[Route("/api/v1/management/denmark")]
[Authorize]
public class ManagementController_Denmark : NorleZo.FiscalService.Base.Controllers.ManagementController_Denmark
{
    public ManagementController_Denmark(ILogger<ManagementController_Denmark> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
    {
    }

    /// <summary>
    /// Exports the SAF-T for the specified fiscal client and date interval.
    /// </summary>
    /// <param name="clientId">The unique identifier of the fiscal client for which to export the SAF-T. This cannot be an empty GUID.</param>
    /// <param name="userId">The unique identifier of the user requesting the export. This value is required and cannot be null or empty.</param>
    /// <param name="fromDate">The start date of the interval for which to export the SAF-T. Only data within this date range and up to the
    /// end date will be included.</param>
    /// <param name="tillDate">The end date of the interval for which to export the SAF-T. Only data within this date range and starting from
    /// the start date will be included.</param>
    /// <returns>A FileStreamResult containing the exported SAF-T file for the specified client and date interval.</returns>
    /// <exception cref="ArgumentNullException">Thrown if clientId is Guid.Empty or if userId is null or empty.</exception>
    /// <exception cref="KeyNotFoundException">Thrown if no fiscal client with the specified clientId is found.</exception>
    [Route("{clientId}/saft")]
    [HttpGet]
    public FileStreamResult ExportSaft([FromRoute] Guid clientId, [FromQuery, Required] string userId, [FromQuery, Required] DateTime fromDate, [FromQuery, Required] DateTime tillDate)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        if (string.IsNullOrEmpty(userId))
        {
            throw new ArgumentNullException(nameof(userId));
        }

        if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleDenmark fiscalModule))
        {
            // The stream is not disposed here because FileStreamResult takes it over and disposes
            // it after the response is written.
            var exportStream = new System.IO.MemoryStream();

            // The two trailing flags are always false from this endpoint.
            fiscalModule.ExportSaft(exportStream, userId, fromDate, tillDate, false, false);
            // ExportSaft leaves the position at the end of what it wrote; without rewinding, the
            // response body would be empty.
            exportStream.Seek(0, System.IO.SeekOrigin.Begin);

            // If no CPR identification exists, the interpolation yields an empty segment, giving
            // names such as "SAF-T Cash Register__20240101120000_1_1.xml". DateTime.Now uses the
            // server's local time.
            return new FileStreamResult(exportStream, "application/octet-stream") { FileDownloadName = $"SAF-T Cash Register_{fiscalModule.FiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.CPR)?.Identification}_{DateTime.Now:yyyyMMddHHmmss}_1_1.xml" };
        }
        throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
    }
}
