using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService.Controller
{
    /// <summary>
    /// The generic arguments bind the shared Flink actions (zreport, block) to
    /// TrustedFiscalModuleBulgaria, so those actions are also served under this route prefix.
    /// </summary>
    [Route("/api/v1/management/bulgaria")]
    [Authorize]
    public class ManagementController_Bulgaria : ManagementController_Flink<TrustedFiscalModuleBulgaria, ClientConfiguration, BulgarianFiscalisationRequiredAttribute, BulgarianFiscalProperties>
    {

        public ManagementController_Bulgaria(ILogger<ManagementController_Bulgaria> logger, ConfigurationProviderBase fileConfigurationProvider, ITrustedFiscalModuleService fiscalModuleCache, IAppSettings appSettings) : base(logger, fiscalModuleCache)
        {

        }

        /// <summary>
        /// Sends a closing date command to the Bulgarian fiscal device.
        /// </summary>
        /// <param name="clientId">Id of the client.</param>
        [HttpPost]
        [Route("{clientId}/commands/closing")]
        public string SendClosing(Guid clientId)
        {
            // The device's string reply is returned as-is. If no TrustedFiscalModuleBulgaria is
            // found for the id, ExecuteFlinkCommand throws KeyNotFoundException.
            return ExecuteFlinkCommand(clientId, (fiscalModuleBulgaria) => fiscalModuleBulgaria.SendClosing());
        }

        /// <summary>
        /// Synchronizes the time / date of the Bulgarian fiscal device.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        [HttpPost]
        [Route("{clientId}/commands/synchronizeTime")]
        public string SynchronizeTime(Guid clientId)
        {
            return ExecuteFlinkCommand(clientId, (fiscalModuleBulgaria) => fiscalModuleBulgaria.SynchronizeTime());
        }

        /// <summary>
        /// Exports Klen report for specific zReportNumber range. (used for revision). Have a look into documentation for more information.
        /// </summary>
        /// <param name="clientId">The client id to use.</param>
        /// <param name="zReportNumberFrom">Starting zReport number to export.</param>
        /// <param name="zReportNumberTo">Ending zReport to export.</param>
        /// <returns>Returns the export as a file in the response.</returns>
        [HttpGet]
        [Route("{clientId}/reports/klen")]
        public FileStreamResult ExportKlen([Required] Guid clientId,
                                                          [Required] uint zReportNumberFrom,
                                                          [Required] uint zReportNumberTo)
        {
            // Unlike the zreport and block exports, the order of the two numbers is not checked
            // here; both bounds reach the module unchanged.
            return ExportKlen_Internal(clientId, zReportNumberFrom, zReportNumberTo);
        }
    }
}
