using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NLog;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Diagnostics;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.FiscalService.Base;
using NorleZo.FiscalService.Base.Controllers;

namespace NorleZo.FiscalService.Controllers
{
    /// <summary>
    /// Extends the base InformationController under the same route prefix. It adds per-client
    /// error-document storage, performance counter and progress endpoints.
    /// </summary>
    [Route("/api/v1/information")]
    public class InformationController : Base.Controllers.InformationController
    {
        // zusätzliche api-Methoden
        public InformationController(
            ILogger<Base.Controllers.InformationController> logger,
            ConfigurationProviderBase fileConfigurationProvider,
            ITrustedFiscalModuleService fiscalModuleCache,
            IAppSettings appSettings,
            IClientStatusReporter clientStatusReporter) : base(logger,
                                                                fileConfigurationProvider,
                                                                fiscalModuleCache,
                                                                appSettings,
                                                                clientStatusReporter)
        { }

        /// <summary>
        /// Sets weather the service will store files that encountered an error on disk at the apps working directory
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="storeErrorDocumentsToDisk"></param>
        [Route("client/{clientId}/storeErrorDocumentsToDisk")]
        [HttpPost]
        public void SetStoreErrorDocumentsToDisk([FromRoute] Guid clientId, [FromQuery] bool storeErrorDocumentsToDisk)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The module is obtained inside a using block, so it is disposed when the block exits.
            // This happens on both the found path and the not-found path.
            using (TrustedFiscalModule client = FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (client != null)
                {
                    client.StoreErrorDocumentsToDisk = storeErrorDocumentsToDisk;
                }
                else
                {
                    throw new KeyNotFoundException($"Client with id {clientId} not found.");
                }
            }
        }

        /// <summary>
        /// Gets weather the service will store files that encountered an error on disk at the apps working directory
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        [Route("client/{clientId}/storeErrorDocumentsToDisk")]
        [HttpGet]
        public bool GetStoreErrorDocumentsToDisk([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            using (TrustedFiscalModule client = FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (client != null)
                {
                    return client.StoreErrorDocumentsToDisk;
                }
                else
                {
                    throw new KeyNotFoundException($"Client with id {clientId} not found.");
                }
            }
        }

        #region Performance Counter
        /// <summary>
        /// Returns a list of performance counter ids that are stored for a client
        /// </summary>
        /// <param name="clientId">The id of the client performance counters should be requested for</param>
        /// <returns>List of performance counter ids</returns>
        [Route("performance/{clientId}")]
        [HttpGet]
        public List<string> GetPerformanceCounterIds([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Counter ids come from the static FiscalModulePerformanceInfo, not from a cached
            // module. No module lookup or not-found check happens here, so an unknown id is left
            // to that class.
            return FiscalModulePerformanceInfo.GetPerformanceCounterIds(clientId);
        }

        /// <summary>
        /// Returns performance data stored for a client and performance counter id
        /// </summary>
        /// <param name="clientId">The id of the client performance counters should be requested for</param>
        /// <param name="performanceCounterId">The id of the performance counter performance counters should be requested for</param>
        /// <returns>A average performance counter</returns>
        [Route("performance/{clientId}/{performanceCounterId}")]
        [HttpGet]
        public Common.Diagnostics.PerformanceCounter.AverageData GetAveragePerformanceCounter([FromRoute] Guid clientId, [FromRoute] string performanceCounterId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The counter id comes from the route segment, and an empty id is rejected before the
            // read.
            if (string.IsNullOrEmpty(performanceCounterId))
                throw new ArgumentNullException(nameof(performanceCounterId));

            return FiscalModulePerformanceInfo.GetAveragePerformanceCounter(clientId, performanceCounterId);
        }

        /// <summary>
        /// Resets all performance counter data for a client
        /// </summary>
        /// <param name="clientId">The id of the client performance counters should be requested for</param>
        [Route("performance/{clientId}")]
        [HttpDelete]
        public void ResetAveragePerformanceCounterClient([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Clears every counter for the client. The route with a counter id clears only that
            // one counter.
            FiscalModulePerformanceInfo.ResetAveragePerformanceCounterClient(clientId);
        }

        /// <summary>
        /// Resets performance counter data for a client and performance counter id
        /// </summary>
        /// <param name="clientId">The id of the client performance counters should be requested for</param>
        /// <param name="performanceCounterId">The id of the performance counter performance counters should be requested for</param>
        [Route("performance/{clientId}/{performanceCounterId}")]
        [HttpDelete]
        public void ResetAveragePerformanceCounter([FromRoute] Guid clientId, [FromRoute] string performanceCounterId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(performanceCounterId))
                throw new ArgumentNullException(nameof(performanceCounterId));

            FiscalModulePerformanceInfo.ResetAveragePerformanceCounter(clientId, performanceCounterId);
        }

        /// <summary>
        /// Turns file tracing of performance data on or off. Because disable defaults to false, a
        /// PUT without a query string enables tracing.
        /// </summary>
        [Route("performance/{clientId}/file")]
        [HttpPut]
        public void SetPerformanceCounterFileTracing([FromRoute] Guid clientId, [FromQuery] bool disable = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            using (TrustedFiscalModule client = FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (client != null)
                {
                    // The value is inverted because the query flag means "disable" while the
                    // property means "trace to file". For example, disable=true sets the property
                    // to false.
                    client.ModulImplementation.PerformanceTraceToFile = !disable;
                }
                else
                {
                    throw new KeyNotFoundException($"Client with id {clientId} not found.");
                }
            }
        }
        #endregion
        #region progress tracking

        /// <summary>
        /// Returns the labels for all progress for all device ids 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        [Route("progress/{clientId}")]
        [HttpGet]
        public IEnumerable<string> GetClientProgressLabels([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Labels are read from the static FiscalModuleProgressInfo, so no module lookup is
            // made and no not-found error is raised here.
            return FiscalModuleProgressInfo.GetClientProgressLabels(clientId);
        }


        /// <summary>
        /// Returns a value between 1 and 100 representing the progress for a progress reporting label and device id
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        [Route("progress/{clientId}/{label}")]
        [HttpGet]
        public int GetProgress([FromRoute] Guid clientId, [FromRoute] string label)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException(nameof(label));

            // The value is returned exactly as FiscalModuleProgressInfo reports it. The 1 to 100
            // range in the summary is not enforced in this method.
            return FiscalModuleProgressInfo.GetProgress(clientId, label);
        }

        #endregion
    }
}
