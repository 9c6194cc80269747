using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controller
{
    /// <summary>
    /// This class declares no route and no [Authorize]. Its actions take the route prefix and
    /// attributes of the concrete country subclass, and TCountryModule fixes which module type the
    /// lookup asks for.
    /// </summary>
    public abstract class ManagementController_Flink<TCountryModule, TClientConfiguration, TRequiredAttribute, TCountryProperties> : BaseController
        where TCountryModule : TrustedFiscalModuleFlink<TClientConfiguration, TRequiredAttribute, TCountryProperties>
        where TClientConfiguration : ClientConfiguration
        where TRequiredAttribute : RequiredAttribute
        where TCountryProperties : FlinkFiscalProperties<TRequiredAttribute>, new()
    {
        protected ManagementController_Flink(ILogger logger, ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
        {
        }

        /// <summary>
        /// Creates a zReport for specific date for a Flink-connected device.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        /// <param name="detailed">Detailed zReport (true) or not.</param>
        /// <param name="fromDate">Starting datetime for zReport.</param>
        /// <param name="tillDate">Ending datetime for zReport.</param>
        /// <returns>Returns the export as a file in the response or throws an exception.</returns>
        [HttpGet]
        [Route("{clientId}/reports/zreport")]
        public FileStreamResult ExportZReportByDate([Required] Guid clientId,
                                                    [Required] bool detailed,
                                                    [Required] DateTime fromDate,
                                                    [Required] DateTime tillDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // Equal dates are allowed. The DateTime values are compared as bound, with no
            // conversion between local and UTC.
            if (tillDate < fromDate)
            {
                throw new ArgumentOutOfRangeException(nameof(tillDate), "tillDate must be greater or equal than fromDate.");
            }

            // The device command runs before the stream is built, so a lookup failure throws
            // before any file result exists.
            return GetFileStreamResultFromString(clientId, "ZReport", ExecuteFlinkCommand(clientId, (fiscalModule) => fiscalModule.ExportZReportByDate(detailed, fromDate, tillDate)));
        }

        /// <summary>
        /// Creates a zReport for specific block range for a Flink-connected device.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        /// <param name="fromBlock">Block number to start the zReport.</param>
        /// <param name="toBlock">Block number to stop the zReport.</param>
        /// <returns>Returns the exported zReport as file in the response or throws an exception.</returns>
        [HttpGet]
        [Route("{clientId}/reports/block")]
        public FileStreamResult ExportZReportByBlock([Required] Guid clientId,
                                                     [Required] uint fromBlock,
                                                     [Required] uint toBlock)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // fromBlock equal to toBlock is allowed and asks for a single block.
            if (toBlock < fromBlock)
            {
                throw new ArgumentOutOfRangeException(nameof(toBlock), "toBlock must be greater or equal than fromBlock.");
            }

            return GetFileStreamResultFromString(clientId, "BlockReport", ExecuteFlinkCommand(clientId, (fiscalModule) => fiscalModule.ExportZReportByBlock(fromBlock, toBlock)));
        }

        #region Utility-Methods

        protected string ExecuteFlinkCommand(Guid clientId, Func<TCountryModule, string> executeFunction)
        {
            // This check is repeated here because protected callers such as SendClosing pass the
            // id through without validating it.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (GetFiscalModuleImplementation(clientId, out TCountryModule fiscalModuleBulgaria))
            {
                return executeFunction.Invoke(fiscalModuleBulgaria);
            }

            throw new KeyNotFoundException($"Client with id '{clientId}' not found or no bulgarian client.");
        }

        protected FileStreamResult GetFileStreamResultFromString(Guid clientId, string exportName, string content)
        {
            // GetBytes writes no UTF-8 byte order mark. A null content string makes GetBytes throw
            // ArgumentNullException.
            MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
            // A new MemoryStream already starts at position 0; the seek only makes the read
            // position explicit.
            memStream.Seek(0, SeekOrigin.Begin);
            // FileStreamResult disposes the stream after the response is written, so it is not
            // disposed here.
            return new FileStreamResult(memStream, "application/octet-stream")
            {
                FileDownloadName = $"{exportName}_{clientId}_{DateTime.Now:yyyyMMddHHmmss}.export"
            };
        }
        #endregion Utility-Methods

        #region Common

        /// <summary>
        /// Exports Klen report for specific zReportNumber range. (used for revision). Have a look into documentation for more information.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        /// <param name="zReportNumberFrom">Starting zReport number to export.</param>
        /// <param name="zReportNumberTo">Ending zReport to export.</param>
        /// <returns>Returns the export as a file in the response.</returns>
        protected FileStreamResult ExportKlen_Internal(Guid clientId,
                                                       uint zReportNumberFrom,
                                                       uint zReportNumberTo)
        {
            // The zReport number range is not ordered or bounded here; the module receives both
            // values as passed.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            return GetFileStreamResultFromString(clientId,
                                                 "Klen",
                                                 ExecuteFlinkCommand(clientId, (fiscalModule) => fiscalModule.ExportKlen(zReportNumberFrom, zReportNumberTo)));
        }

        #endregion Common
    }
}
