using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// The endpoints come from the generic base, with the Polish module, configuration, attribute
    /// and property types plugged in; the KL_EN export is declared here, as for Bulgaria and Romania.
    /// </summary>
    [Route("/api/v1/management/poland")]
    public class ManagementController_Poland : ManagementController_Flink<TrustedFiscalModulePoland, ClientConfigurationPoland, PolandFiscalisationRequiredAttribute, PolandFiscalProperties>
    {
        public ManagementController_Poland(ILogger<ManagementController_Poland> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        [HttpGet]
        [Route("{clientId}/reports/klen")]
        public FileStreamResult ExportKlen([Required] Guid clientId, [Required] UInt32 zReportNumberFrom, [Required] UInt32 zReportNumberTo)
        {
            return ExportKlen_Internal(clientId, zReportNumberFrom, zReportNumberTo);
        }
    }
}
