/*
 * Exposes Hungary-specific management commands for a client's fiscal module, each as a thin
 * pass-through. Every action resolves the client's Hungarian module through the inherited
 * GetFiscalModuleImplementation, calls one method on it, and returns that result or nothing. When
 * no module is resolved, every action throws KeyNotFoundException naming the client id, which the
 * command actions reach only by skipping their early return.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NorleZo.Fiscalisation.Implementation.Hungary;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/hungary")]
    [Authorize]
    public class ManagementController_Hungary :BaseController
    {
        public ManagementController_Hungary(Microsoft.Extensions.Logging.ILogger<Base.Controllers.ManagementController_Austria> logger, ITrustedFiscalModuleService fiscalModuleCache) 
            : base(logger, fiscalModuleCache)
        {
        }

        [Route("{clientId}/commands/ping")]
        [HttpPost]
        public void PingTaxAuthorityServer([FromRoute] Guid clientId)
        {
            // The explicit return after the call keeps the trailing KeyNotFoundException from
            // being thrown on success; the same pattern repeats in each void action below.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                fm.PingTaxAuthorityServer();
                return;
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }

        [Route("{clientId}/commands/enableUsb")]
        [HttpPost]
        public void EnableUsbMode([FromRoute] Guid clientId)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                fm.EnableUsbMode();
                return;
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
        [Route("{clientId}/commands/disableUsb")]
        [HttpPost]
        public void DisableUsbMode([FromRoute] Guid clientId)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                fm.DisableUsbMode();
                return;
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
        [Route("{clientId}/commands/getLedState")]
        [HttpPost]
        public NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary.LedStateHungary GetLedState([FromRoute] Guid clientId)
        {
            // The module's LED state object is returned as the response body; its shape is defined
            // by the nested type in AdeleServiceHungary.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                return fm.GetLedState();
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
        [Route("{clientId}/commands/printDocumentList/{fiscalDay}")]
        [HttpPost]
        public void PrintDocumentList([FromRoute] Guid clientId, [FromRoute] int fiscalDay)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                // fiscalDay is bound from the route as an integer and passed on unchanged, so the
                // module decides which day's document list is printed.
                fm.PrintDocumentList(fiscalDay);
                return;
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
        [Route("{clientId}/lastClosingNumber")]
        [HttpGet]
        public int GetLastClosingNumber([FromRoute] Guid clientId)
        {
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleHungary fm))
            {
                // Served as GET rather than POST, unlike the command actions above, since it only
                // reads the last closing number from the module.
                return fm.GetLastClosingNumber();
            }
            throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
        }
    }
}
