using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Poland;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// All endpoints come from the generic base, with the Polish module, configuration, attribute
    /// and property types plugged in.
    /// </summary>
    [Route("/api/v1/management/poland")]
    public class ManagementController_Poland : ManagementController_Flink<TrustedFiscalModulePoland, ClientConfigurationPoland, PolandFiscalisationRequiredAttribute, PolandFiscalProperties>
    {
        public ManagementController_Poland(ILogger<ManagementController_Poland> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }
    }
}
