/*
 * Serves Canadian client management to authorized callers: a yearly user report and adding or
 * removing certificates and users. Each action runs the same guard sequence before delegating to
 * the module. It rejects an empty client id, requires the fiscal module cache to return a module
 * for the client, and then resolves the client's Canadian module implementation. When the
 * delegated call throws, the certificate and user actions also call the module's error trigger,
 * then let the original exception propagate.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation.Canada;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService.Controllers;

[Route("/api/v1/management/canada")]
[Authorize]
public class ManagementController_Canada : BaseController
{
    public ManagementController_Canada(ILogger<ManagementController_Canada> logger,
        ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
    {
    }

    [Route("userReport/{clientId}/{selectedYear}")]
    [HttpPost]
    public UserReportCanada GetUserReport([FromRoute] Guid clientId, [FromRoute] int selectedYear, [FromQuery] string? testCaseNumber)
    {
        // An empty Guid is reported as ArgumentNullException, even though a Guid can never be
        // null.
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        // The empty strings and false are passed as given. A null result means the cache knows no
        // module for this client and ends the request before the typed lookup runs.
        var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
        if (fiscalModule == null)
        {
            throw new KeyNotFoundException("Client not found.");
        }

        // Failure here throws the same exception and message as the cache check above, so a caller
        // cannot tell from the exception which of the two lookups failed.
        if (!GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleCanada fiscalModuleCanada))
        {
            throw new KeyNotFoundException("Client not found.");
        }

        // Unlike the certificate and user actions, this call is not wrapped. Any exception from
        // the report reaches the caller without going through the error trigger.
        return fiscalModuleCanada.GetUserReportCanada(selectedYear, testCaseNumber);
    }

    [Route("certificates/{clientId}")]
    [HttpPost]
    public FiscalResponse GetOrReplaceCertificates([FromRoute] Guid clientId, [FromQuery] string? testCaseNumber, [FromQuery] string? friendlyName)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
        if (fiscalModule == null)
        {
            throw new KeyNotFoundException("Client not found.");
        }

        if (!GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleCanada fiscalModuleCanada))
        {
            throw new KeyNotFoundException("Client not found.");
        }

        try
        {
            // The module receives null as its first argument. The optional test case number and
            // friendly name come straight from the query string and may be null.
            return fiscalModuleCanada.GetOrReplaceCertificates(null, testCaseNumber, friendlyName);
        }
        catch
        {
            // This runs for every exception type before the rethrow. If the trigger itself throws,
            // that new exception replaces the original one.
            fiscalModuleCanada.WebSrmErrorTrigger(null);
            // A bare throw keeps the original exception and its stack trace for the caller.
            throw;
        }
    }

    [Route("certificates/{clientId}")]
    [HttpDelete]
    public FiscalResponse RemoveCertificates([FromRoute] Guid clientId, [FromQuery] string? testCaseNumber)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
        if (fiscalModule == null)
        {
            throw new KeyNotFoundException("Client not found.");
        }

        if (!GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleCanada fiscalModuleCanada))
        {
            throw new KeyNotFoundException("Client not found.");
        }

        try
        {
            // This follows the same pattern as the certificate request: delegate with a null first
            // argument, call the error trigger on any failure, then rethrow.
            return fiscalModuleCanada.RemoveCertificates(null, testCaseNumber);
        }
        catch
        {
            fiscalModuleCanada.WebSrmErrorTrigger(null);
            throw;
        }
    }

    [Route("user/{clientId}")]
    [HttpPost]
    public FiscalResponse AddUser([FromRoute] Guid clientId, [FromQuery] string? testCaseNumber)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
        if (fiscalModule == null)
        {
            throw new KeyNotFoundException("Client not found.");
        }

        if (!GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleCanada fiscalModuleCanada))
        {
            throw new KeyNotFoundException("Client not found.");
        }

        try
        {
            // The user is added through the module with a null first argument. Failures pass
            // through the error trigger before being rethrown below.
            return fiscalModuleCanada.AddUser(null, testCaseNumber);
        }
        catch
        {
            fiscalModuleCanada.WebSrmErrorTrigger(null);
            throw;
        }
    }

    [Route("user/{clientId}")]
    [HttpDelete]
    public FiscalResponse RemoveUser([FromRoute] Guid clientId, [FromQuery] string? testCaseNumber)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
        if (fiscalModule == null)
        {
            throw new KeyNotFoundException("Client not found.");
        }

        if (!GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleCanada fiscalModuleCanada))
        {
            throw new KeyNotFoundException("Client not found.");
        }

        try
        {
            // Removal mirrors AddUser: same guards, same null first argument, and the same
            // trigger-then-rethrow handling on failure.
            return fiscalModuleCanada.RemoveUser(null, testCaseNumber);
        }
        catch
        {
            fiscalModuleCanada.WebSrmErrorTrigger(null);
            throw;
        }
    }
}
