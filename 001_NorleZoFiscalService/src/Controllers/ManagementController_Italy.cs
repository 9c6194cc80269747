/*
 * Exposes one Italy-specific read action that returns the lottery status reported by a client's
 * Italian fiscal module. The action throws KeyNotFoundException when no Italian module is resolved
 * for the client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/italy")]
    [Authorize]
    public class ManagementController_Italy : BaseController
    {
        public ManagementController_Italy(ILogger<ManagementController_Italy> logger, ITrustedFiscalModuleService fiscalModuleCache) 
            : base(logger, fiscalModuleCache)
        {
        }
        
        [Route("{clientId}/lotteryStatus")]
        [HttpGet]
        public LotteryStatus GetLotteryStatus([FromRoute] Guid clientId)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleItaly fm))
            {
                // The status query is always made with a false argument, and callers of this
                // endpoint have no way to change it.
                return fm.GetLotteryStatus(false);
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
    }
}
