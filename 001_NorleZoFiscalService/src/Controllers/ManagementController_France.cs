using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.France.Archive;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorleZo.FiscalService.Controllers;

[Route("/api/v1/management/france")]
[Authorize]
public class ManagementController_France : BaseController
{
    public ManagementController_France(ILogger<ManagementController_France> logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
    {
    }

    /// <summary>
    /// Gets the event log of a client within a specified date range.
    /// </summary>
    /// <param name="clientId">The ID of the client.</param>
    /// <param name="fromDate">The start date of the date range.</param>
    /// <param name="tillDate">The end date of the date range.</param>
    /// <returns>A list of JET entries.</returns>
    [Route("eventlog/{clientId}")]
    [HttpGet]
    public List<JetEntry> GetEventLog([FromRoute] Guid clientId, [FromQuery, Required] DateTime fromDate, [FromQuery, Required] DateTime tillDate)
    {
        // Neither this endpoint nor GetArchives rejects tillDate earlier than fromDate; the range
        // goes to the module as given.
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
        {
            return fiscalModuleFrance.GetEventLog(fromDate, tillDate);
        }
        throw new KeyNotFoundException("Client not found.");
    }

    /// <summary>
    /// Gets the French archives of a client within a specified date range.
    /// </summary>
    /// <param name="clientId">The ID of the client.</param>
    /// <param name="fromDate">The start date of the date range.</param>
    /// <param name="tillDate">The end date of the date range.</param>
    /// <returns>A list of French archives.</returns>
    [Route("archive/{clientId}")]
    [HttpGet]
    public List<FrenchArchive> GetArchives([FromRoute] Guid clientId, [FromQuery, Required] DateTime fromDate, [FromQuery, Required] DateTime tillDate)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
        {
            // The module returns each archive as a JSON string; DeserializeObject yields null for
            // a "null" string, and that null would end up in the list.
            return fiscalModuleFrance
                .GetFrenchArchives(fromDate, tillDate)
                .Select(s => JsonConvert.DeserializeObject<FrenchArchive>(s))
                .ToList();
        }
        throw new KeyNotFoundException("Client not found.");
    }

    /// <summary>
    /// Verifies a French fiscal archive file.
    /// </summary>
    /// <param name="clientId">The ID of the client.</param>
    /// <param name="frenchArchiveFile">The French archive file to verify.</param>
    /// <returns>A list of validation errors, if any.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the archive is a cloud archive.</exception>
    [Route("archive/{clientId}/verify")]
    [HttpPost]
    public List<ValidationError> VerifyFiscalArchive(
        [FromRoute] Guid clientId,
        IFormFile frenchArchiveFile)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        if (frenchArchiveFile == null)
        {
            throw new ArgumentNullException(nameof(frenchArchiveFile));
        }

        // The whole upload is read into memory, because the same text is needed both for
        // deserialisation and for signature checking.
        using (var reader = new StreamReader(frenchArchiveFile.OpenReadStream()))
        {
            var jsonContent = reader.ReadToEnd();
            // The null-forgiving operator only hides the warning; a file with the content "null"
            // would make the next line throw NullReferenceException.
            var deserializedContent = JsonConvert.DeserializeObject<FrenchArchive>(jsonContent)!;
            // A filled Signature1024 marks a cloud archive, which is rejected here before the
            // client lookup runs.
            if (!string.IsNullOrEmpty(deserializedContent.Signature1024))
            {
                throw new InvalidOperationException($"Archive is a cloud archive, use cloud methods for verification.");
            }
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
            {
                var errorList = new List<ValidationError>();
                // The second argument is always null from this endpoint.
                errorList.AddRange(fiscalModuleFrance.VerifyFiscalArchive(deserializedContent, null));
                // The signature is checked against the uploaded text, which the module reads back
                // into the archive it signed.
                if (!fiscalModuleFrance.VerifySignature(jsonContent))
                {
                    // A bad signature is reported alongside the content errors instead of being
                    // thrown, so the caller sees every problem in one response.
                    errorList.Add(new ValidationError(
                        ErrorLevel.Error,
                        $"Signature of archive is not valid.",
                        "France_ValidateArchive"));
                }
                return errorList;
            }
            throw new KeyNotFoundException("Client not found.");
        }
    }
}
