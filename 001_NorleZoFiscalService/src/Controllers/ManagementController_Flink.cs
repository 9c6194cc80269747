/*
 * Provides shared management actions for countries whose fiscal modules derive from the Flink
 * module type. Each concrete country controller fixes the type arguments and supplies its own
 * route prefix. Every action goes through one helper, which rejects an empty client id, resolves
 * the client's typed module and runs a delegate against it, throwing KeyNotFoundException when no
 * module is found. Report exports wrap the module's returned string as a UTF-8 file download with
 * a generated name. Closing, time synchronization and memory status return the module's result
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorleZo.FiscalService.Controllers;

/// <summary>
/// The constraints require the module to be a Flink module built over exactly these configuration,
/// attribute and properties types. This lets the helper's delegates call Flink operations directly
/// on the typed module.
/// </summary>
public abstract class ManagementController_Flink<TCountryModule, TClientConfiguration, TRequiredAttribute, TCountryProperties>
    : BaseController
    where TRequiredAttribute : RequiredAttribute
    where TCountryModule : TrustedFiscalModuleFlink<TClientConfiguration, TRequiredAttribute, TCountryProperties>
    where TClientConfiguration : ClientConfigurationFlink
    where TCountryProperties : FlinkFiscalProperties<TRequiredAttribute>, new()
{
    protected ManagementController_Flink(ILogger<ManagementController_Flink<TCountryModule, TClientConfiguration, TRequiredAttribute, TCountryProperties>> logger,
        ITrustedFiscalModuleService fiscalModuleCache) : base(logger, fiscalModuleCache)
    {
    }

    #region Local

    [HttpPost]
    [Route("{clientId}/commands/closing")]
    public string SendClosing(Guid clientId)
    {
        // The action returns whatever string the module produces. Errors from the module call are
        // not caught here and reach the caller.
        return ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.SendClosing());
    }

    [HttpPost]
    [Route("{clientId}/commands/synchronizeTime")]
    public string SynchronizeTime(Guid clientId)
    {
        return ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.SynchronizeTime());
    }

    #endregion

    #region Export

    /// <summary>
    /// Exports Z-reports based on the provided date range.
    /// </summary>
    /// <param name="clientId">The unique identifier of the client.</param>
    /// <param name="detailed">Indicates whether to export detailed Z-report data.</param>
    /// <param name="fromDate">The start date of the date range for the export.</param>
    /// <param name="tillDate">The end date of the date range for the export.</param>
    /// <returns>A <see cref="FileStreamResult"/> containing the exported data.</returns>
    /// <exception cref="ArgumentNullException">Thrown when clientId is empty.</exception>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when tillDate is less than fromDate.</exception>
    [HttpGet]
    [Route("{clientId}/reports/zreport")]
    public FileStreamResult ExportZReportByDate([Required] Guid clientId,
        [Required] bool detailed,
        [Required] DateTime fromDate,
        [Required] DateTime tillDate)
    {
        // This is checked here as well as in the helper, so an empty id is reported before the
        // date range is validated.
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        // Equal dates pass, so fromDate and tillDate set to the same instant are accepted. A
        // tillDate one second earlier than fromDate throws.
        if (tillDate < fromDate)
        {
            throw new ArgumentOutOfRangeException(nameof(tillDate), "tillDate must be greater or equal than fromDate.");
        }

        return GetFileStreamResultFromString(clientId, "ZReport", 
            ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.ExportZReportByDate(detailed, fromDate, tillDate)));
    }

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
        // Equal block numbers are allowed: fromBlock 5 with toBlock 5 is accepted, while fromBlock
        // 7 with toBlock 5 throws. Both values are unsigned, so negative numbers cannot arrive.
        if (toBlock < fromBlock)
        {
            throw new ArgumentOutOfRangeException(nameof(toBlock), "toBlock must be greater or equal than fromBlock.");
        }

        return GetFileStreamResultFromString(clientId, "BlockReport",
            ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.ExportZReportByBlock(fromBlock, toBlock)));
    }

    #endregion

    [HttpGet]
    [Route("{clientId}/printer/memoryStatus")]
    public MemoryStatus GetMemoryStatus(Guid clientId)
    {
        return ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.GetMemoryStatus());
    }


    #region Helper

    /// <summary>
    /// This is the central lookup used by every action. The delegate runs only when the typed
    /// module was found, so it never sees a missing client, and any exception it throws propagates
    /// unchanged.
    /// </summary>
    protected T ExecuteFlinkCommand<T>(Guid clientId, Func<TCountryModule, T> executeFunction)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        if (GetFiscalModuleImplementation(clientId, out TCountryModule fiscalModule))
        {
            return executeFunction(fiscalModule);
        }
        throw new KeyNotFoundException($"Client with id '{clientId}' not found.");
    }

    protected FileStreamResult GetFileStreamResultFromString(Guid clientId, string exportName, string content)
    {
        // The whole export is encoded as UTF-8 and held in memory, so the download size equals the
        // encoded byte length of the returned string.
        var exportStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
        exportStream.Seek(0, SeekOrigin.Begin);
        // The name uses local server time to the second, for example
        // ZReport_<clientId>_<yyyyMMddHHmmss>.export. Two exports of the same kind for the same
        // client within one second get identical names.
        return new FileStreamResult(exportStream, "application/octet-stream") { FileDownloadName = $"{exportName}_{clientId}_{DateTime.Now:yyyyMMddHHmmss}.export" };
    }

    /// <summary>
    /// Country controllers that expose a KL_EN export call this helper. The Z-report number range
    /// is passed to the module as given, with no ordering check here.
    /// </summary>
    protected FileStreamResult ExportKlen_Internal(Guid clientId, uint zReportNumberFrom, uint zReportNumberTo)
    {
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        return GetFileStreamResultFromString(clientId, "Klen",
            ExecuteFlinkCommand(clientId, fiscalModule => fiscalModule.ExportKlen(zReportNumberFrom, zReportNumberTo)));
    }
    #endregion
}
