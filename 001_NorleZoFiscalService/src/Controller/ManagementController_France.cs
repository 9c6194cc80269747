/*
 * Exposes authorized endpoints under /api/v1/management/france that read a client's technical
 * event log and archives for a date range and verify an uploaded archive file. Every action
 * rejects an empty client id, then resolves the client through GetFiscalModuleImplementation as a
 * TrustedFiscalModuleFrance. If that fails, a KeyNotFoundException is thrown. The verify action
 * parses the upload as JSON with Newtonsoft before passing the resulting FrenchArchive to the
 * module.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controller
{
    [Route("/api/v1/management/france")]
    [Authorize]
    public class ManagementController_France : Base.Controllers.BaseController
    {
        public ManagementController_France(ILogger<ManagementController_France> logger,
                                            ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Returns the module's event log entries between fromDate and tillDate; both query values
        /// are marked Required, but their order is not compared here.
        /// </summary>
        [Route("eventlog/{clientId}")]
        [HttpGet]
        public List<JetEntry> GetEventLog([FromRoute] Guid clientId, 
                                          [FromQuery, Required] DateTime fromDate, 
                                          [FromQuery, Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
            {
                return fiscalModuleFrance.GetEventLog(fromDate, tillDate);
            }
            else
            {
                throw new KeyNotFoundException("Client not found.");
            }
        }

        [Route("archive/{clientId}")]
        [HttpGet]
        public List<Fiscalisation.Implementation.France.Archive.FrenchArchive> GetArchives([FromRoute] Guid clientId, [FromQuery, Required] DateTime fromDate, [FromQuery, Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
            {
                // ToList turns whatever sequence the module returns into a concrete list for the
                // response.
                return fiscalModuleFrance.GetFrenchArchives(fromDate, tillDate).ToList();
            }
            else
            {
                throw new KeyNotFoundException("Client not found.");
            }
        }

        /// <summary>
        /// Takes the archive as an uploaded form file and returns the validation errors the module
        /// reports for it.
        /// </summary>
        [Route("archive/{clientId}/verify")]
        [HttpPost]
        public List<NorleZo.Common.Validation.ValidationError> VerifyFiscalArchive([FromRoute] Guid clientId, IFormFile frenchArchiveFile)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if(frenchArchiveFile == null)
            {
                throw new ArgumentNullException(nameof(frenchArchiveFile));
            }

            // The nested using blocks dispose the JSON reader and then the stream reader, which
            // closes the upload stream, once verification returns or throws.
            using (var reader = new System.IO.StreamReader(frenchArchiveFile.OpenReadStream()))
            {
                using (JsonReader jReader = new JsonTextReader(reader))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // The client is resolved only after the readers are open, so an unknown client
                    // still opens the upload before the KeyNotFoundException.
                    if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleFrance fiscalModuleFrance))
                    {
                        // The whole JSON document is deserialized into a FrenchArchive inside this
                        // call, and null is passed as the second argument.
                        return fiscalModuleFrance.VerifyFiscalArchive(serializer.Deserialize<NorleZo.Fiscalisation.Implementation.France.Archive.FrenchArchive>(jReader), null);
                    }
                    else
                    {
                        throw new KeyNotFoundException("Client not found.");
                    }
                }
            }
        }
    }
}
