/*
 * Publishes the inherited base receipt endpoints under /api/v1/receipts, passing its logger and
 * fiscal module service straight to the base class.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/receipts")]
    public class ReceiptsController : Base.Controllers.ReceiptsController
    {
        public ReceiptsController(ILogger<ReceiptsController> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }
    }
}
