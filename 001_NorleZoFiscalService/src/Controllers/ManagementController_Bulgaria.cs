/*
 * Exposes Bulgarian fiscal-device management to authorized callers. It reuses the generic Flink
 * management controller with the Bulgarian module, configuration, attribute and properties types.
 * It adds only a KL_EN export to the inherited closing, time, report and memory-status actions.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.FiscalService.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService.Controllers;

[Route("/api/v1/management/bulgaria")]
[Authorize]
public class ManagementController_Bulgaria :
    ManagementController_Flink<TrustedFiscalModuleBulgaria, ClientConfigurationBulgaria,
        BulgarianFiscalisationRequiredAttribute, BulgarianFiscalProperties>
{
    public ManagementController_Bulgaria(ILogger<ManagementController_Bulgaria> logger,
        ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
    {
    }

    #region KL_EN Report

    [HttpGet]
    [Route("{clientId}/reports/klen")]
    public FileStreamResult ExportKlen([Required] Guid clientId, [Required] uint zReportNumberFrom, [Required] uint zReportNumberTo)
    {
        // The shared helper rejects an empty client id, passes the Z-report number range to the
        // module as given, and returns the text as a download named
        // Klen_<clientId>_<yyyyMMddHHmmss>.export.
        return ExportKlen_Internal(clientId, zReportNumberFrom, zReportNumberTo);
    }

    #endregion
}
