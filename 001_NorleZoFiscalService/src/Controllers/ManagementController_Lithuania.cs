/*
 * Exposes Lithuania-specific management actions for a client's fiscal module. They cover iEKA
 * status checks, stick and database resets, parameter reads, fiscal reports, the ECJ zip export
 * and certificate updates. Each action rejects Guid.Empty, then resolves the client's Lithuanian
 * module through the inherited GetFiscalModuleImplementation and delegates to it. The report
 * actions also fetch the generic trusted module from FiscalModuleCache first and pass it along.
 * The export fills a memory stream through _CreateFileStreamResult, which rewinds the stream and
 * wraps it as a zip download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Lithuania;
using NorleZo.Fiscalisation.Implementation.Lithuania.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    [Route("/api/v1/management/lithuania")]
    [Authorize]
    public class ManagementController_Lithuania : BaseController
    {
        public ManagementController_Lithuania(ILogger<ManagementController_Lithuania> logger, ITrustedFiscalModuleService fiscalModuleCache) 
            : base(logger, fiscalModuleCache)
        {
        }

        #region Check State

        [Route("{clientId}/check-ieka-state-by-ieka-request-Nr/{iekaRequestNr}")]
        [HttpGet]
        public ResponseProcessResult CheckIekaStateByIekaRequestNr([FromRoute] Guid clientId, [FromRoute] string iekaRequestNr)
        {
            // Guid.Empty is rejected before any lookup and surfaces as ArgumentNullException
            // rather than as a not-connected error.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                return fm.CheckIekaStateByIekaRequestNr(iekaRequestNr);
            }
            // A client without a resolved Lithuanian module is reported as
            // InvalidOperationException with the message 'not connected'; the other status, report
            // and export actions use the same outcome.
            throw new InvalidOperationException("not connected");
        }

        
        [Route("{clientId}/check-document-status-by-ieka-document-number/{iekaDocumentNumber}")]
        [HttpGet]
        public DocumentStatus CheckDocumentStatusByIekaDocumentNumber([FromRoute] Guid clientId, [FromRoute] int iekaDocumentNumber)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // Here the document number is an integer route value, whereas
                // CheckDocumentStatusByDocumentNumber below takes it as a Guid; both return a
                // DocumentStatus from the module.
                return fm.CheckDocumentStatusByIekaDocumentNumber(iekaDocumentNumber);
            }
            throw new InvalidOperationException("not connected");
        }

        [Route("{clientId}/check-document-status-by-document-number/{documentNumber}")]
        [HttpGet]
        public DocumentStatus CheckDocumentStatusByDocumentNumber([FromRoute] Guid clientId, [FromRoute] Guid documentNumber)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                return fm.CheckDocumentStatusByDocumentNumber(documentNumber);
            }
            throw new InvalidOperationException("not connected");
        }

        #endregion

       #region Reset and parameters

        [Route("{clientId}/reset-stick")]
        [HttpDelete]
        public void ResetStick([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            // The stick reset is mapped to HTTP DELETE; when no module is resolved, the action
            // completes without doing anything.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                fm.ResetStick();
            }
        }

        [Route("{clientId}/reset-lt-db")]
        [HttpDelete]
        public void ResetLtDb([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            // Follows the same contract as ResetStick, but clears the local database through the
            // module.
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                fm.ResetLtDb();
            }
        }

        [Route("{clientId}/param-stick")]
        [HttpGet]
        public Dictionary<string, object> GetParamStick([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                return fm.GetParamStick();
            }
            // An unresolved client yields an empty dictionary rather than an exception.
            return new Dictionary<string, object>();
        }
        #endregion

        #region Fiscal reports

        [Route("{clientId}/fiscal-report-detail/{reportIdFrom}/{reportIdTo}")]
        [HttpGet]
        public LithuaniaFiscalReportDetailed GetFiscalReportDetail([FromRoute] Guid clientId, [FromRoute] int reportIdFrom, [FromRoute] int reportIdTo)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            // The generic trusted module is fetched from the cache before the type-specific
            // lookup, and both are handed to the report call.
            var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // The id range is handed over unchanged, so the ordering and inclusiveness of
                // reportIdFrom and reportIdTo are decided by the module.
                return fm.GetFiscalReportDetailed(reportIdFrom, reportIdTo, fiscalModule);
            }
            throw new InvalidOperationException("not connected");
        }
        [Route("{clientId}/fiscal-report-date-detail")]
        [HttpGet]
        public LithuaniaFiscalReportDetailed GetFiscalReportDateDetail([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // Both dates are required query values and are passed through unchanged, along
                // with the cached module.
                return fm.GetFiscalReportDateDetailed(fromDate, tillDate, fiscalModule);
            }
            throw new InvalidOperationException("not connected");
        }
        [Route("{clientId}/fiscal-report-summary/{reportIdFrom}/{reportIdTo}")]
        [HttpGet]
        public LithuaniaFiscalReportSummary GetFiscalReportSummary([FromRoute] Guid clientId, [FromRoute] int reportIdFrom, [FromRoute] int reportIdTo)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // The summary variant follows the same sequence as the detailed report: cache
                // fetch, type-specific lookup, then delegation with the id range.
                return fm.GetFiscalReportSummary(reportIdFrom, reportIdTo, fiscalModule);
            }
            throw new InvalidOperationException("not connected");
        }
        [Route("{clientId}/fiscal-report-date-summary")]
        [HttpGet]
        public LithuaniaFiscalReportSummary GetFiscalReportDateSummary([FromRoute] Guid clientId, [FromQuery][Required] DateTime fromDate, [FromQuery][Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            var fiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId, "", "", false);
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                return fm.GetFiscalReportDateSummary(fromDate, tillDate, fiscalModule);
            }
            throw new InvalidOperationException("not connected");
        }
        #endregion
        
        [Route("{clientId}/ecj-zip")]
        [HttpGet]
        public FileStreamResult GetEcjZip([FromRoute] Guid clientId, [FromQuery]DateTime? fromDate, [FromQuery]DateTime? tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // The lambda fills the stream that _CreateFileStreamResult supplies. A zero return
                // from GetEcjZipStream is treated as no data, and the KeyNotFoundException escapes
                // before any file result is built.
                return _CreateFileStreamResult(memoryStream =>
                {
                    // Both dates are optional query values, so null is handed to the module as is
                    // when either is omitted.
                    var result=fm.GetEcjZipStream(memoryStream, fromDate, tillDate);
                    if (result == 0)
                        throw new KeyNotFoundException("No data found.");
                });
            }
            throw new InvalidOperationException("not connected");
        }

        [Route("{clientId}/certificate-update")]
        [HttpPost]
        public void UpdateCertificate([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (GetFiscalModuleImplementation(clientId, out TrustedFiscalModuleLithuania fm))
            {
                // Certificate renewal is delegated entirely to the module; an unresolved client
                // returns without action.
                fm.UpdateCertificates();
                return;
            }
        }

        #region helpers
        /// <summary>
        /// Runs the writer against a new memory stream and returns it as a download named ECJ.zip
        /// with the zip content type.
        /// </summary>
        private FileStreamResult _CreateFileStreamResult(Action<MemoryStream> streamAction)
        {
            if(streamAction == null)
                throw new ArgumentNullException(nameof(streamAction));
            // The stream is not disposed here because FileStreamResult takes it over and disposes
            // it after writing the response.
            var memoryStream = new MemoryStream();
            streamAction(memoryStream);
            // Rewinding is required: after the writer finishes, the position sits at the end, and
            // without the seek the response would carry zero bytes.
            memoryStream.Seek(0, SeekOrigin.Begin);

            return new FileStreamResult(memoryStream, "application/zip") { FileDownloadName = "ECJ.zip" };
        }
        #endregion
    }
}
