/*
 * Exposes the generic management endpoints for Romanian clients under /api/v1/management/romania,
 * plus a klen report export over a Z report number range.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.FiscalService.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/romania")]
    public class ManagementController_Romania : ManagementController_Flink<TrustedFiscalModuleRomania, ClientConfigurationRomania, RomaniaFiscalisationRequiredAttribute, RomaniaFiscalProperties>
    {
        public ManagementController_Romania(ILogger<ManagementController_Romania> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        [HttpGet]
        [Route("{clientId}/reports/klen")]
        public FileStreamResult ExportKlen([Required] Guid clientId, [Required] UInt32 zReportNumberFrom, [Required] UInt32 zReportNumberTo)
        {
            // The export itself happens in the inherited ExportKlen_Internal; this action only
            // supplies the route and the parameter binding.
            return ExportKlen_Internal(clientId, zReportNumberFrom, zReportNumberTo);
        }
    }
}
