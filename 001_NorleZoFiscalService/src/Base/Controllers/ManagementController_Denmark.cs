/*
 * Declares an abstract controller base that requires authorization and adds no endpoints of its
 * own; derived controllers pass their logger and fiscal module service straight through to
 * BaseController.
 */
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

namespace NorleZo.FiscalService.Base.Controllers
{
    [Authorize]

    public abstract class ManagementController_Denmark : NorleZo.FiscalService.Base.Controllers.BaseController
    {
        protected ManagementController_Denmark(ILogger logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

    }
}
