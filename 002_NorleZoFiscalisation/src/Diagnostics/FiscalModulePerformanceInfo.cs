using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common.Diagnostics;

namespace NorleZo.Fiscalisation.Diagnostics
{
    /// <summary>
    /// Diagnostic information about FiscalModule (PerformanceCounter).
    /// </summary>
    public static class FiscalModulePerformanceInfo
    {
        /// <summary>
        /// Get list of all performance counter which was created by this client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <returns>List of performance counter.</returns>
        public static List<string> GetPerformanceCounterIds(Guid clientId)
        {
            // An empty Guid is rejected with ArgumentNullException rather than ArgumentException,
            // matching the other methods here.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Counters are keyed "[clientId].name"; only this client's counters match the prefix,
            // and the prefix is stripped so callers get the short name back, e.g. "[1b2c...].Sign"
            // becomes "Sign".
            return PerformanceCounter.GetPerformanceCounterIds().Where(w => w.StartsWith($"[{clientId}].")).Select(s => s.Replace($"[{clientId}].", "")).ToList();
        }

        /// <summary>
        /// Get average of specific performance counter for client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <param name="performanceCounterId">The performance counter id.</param>
        /// <returns>Performance data.</returns>
        /// <exception cref="KeyNotFoundException"/>
        public static PerformanceCounter.AverageData GetAveragePerformanceCounter(Guid clientId, string performanceCounterId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(performanceCounterId))
                throw new ArgumentNullException(nameof(performanceCounterId));

            // The full key is built the same way as GetClientPerformanceCounter, so both must keep
            // the same "[id]." format.
            if (PerformanceCounter.PerformanceCounterExists($"[{clientId}].{performanceCounterId}"))
                return PerformanceCounter.GetAverageData($"[{clientId}].{performanceCounterId}");

            // A missing counter is an error here, not a zero average.
            throw new KeyNotFoundException($"Performance counter '[{clientId}].{performanceCounterId}' not found.");
        }

        /// <summary>
        /// Reset all performance counter for specific client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        public static void ResetAveragePerformanceCounterClient(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The ids are materialised with ToList before removal so the loop does not enumerate
            // the store while entries are being removed from it.
            var list = PerformanceCounter.GetPerformanceCounterIds().Where(w => w.StartsWith($"[{clientId}].")).ToList();

            foreach (var item in list)
            {
                PerformanceCounter.RemovePerformanceCounter(item);
            }
        }

        /// <summary>
        /// Reset specific performance counter for specific client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <param name="performanceCounterId">The performance counter id.</param>
        public static void ResetAveragePerformanceCounter(Guid clientId, string performanceCounterId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(performanceCounterId))
                throw new ArgumentNullException(nameof(performanceCounterId));

            // No existence check is made first; what happens for an unknown id depends on
            // RemovePerformanceCounter.
            PerformanceCounter.RemovePerformanceCounter($"[{clientId}].{performanceCounterId}");
        }

        /// <summary>
        /// Returns an ID (with <paramref name="clientId"/> appended in the front as the second part) for the performance counter.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <param name="performanceCounterId">The performance counter id.</param>
        /// <returns>Full ID for the performance counter.</returns>
        public static string GetClientPerformanceCounter(Guid clientId, string performanceCounterId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(performanceCounterId))
                throw new ArgumentNullException(nameof(performanceCounterId));

            // This format is the key prefix the other methods filter on; changing it hides
            // existing counters from them.
            return $"[{clientId}].{performanceCounterId}";
        }
    }
}
