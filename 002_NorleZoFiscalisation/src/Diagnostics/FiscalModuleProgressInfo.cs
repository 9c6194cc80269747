using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common.Diagnostics;

namespace NorleZo.Fiscalisation.Diagnostics
{
    /// <summary>
    /// Diagnostic information about FiscalModule (ProgressInformation).
    /// </summary>
    public static class FiscalModuleProgressInfo
    {
        /// <summary>
        /// Retrieve an ID (with <paramref name="clientId"/> appended in the front as the second part) for the progress label.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <param name="label">The label.</param>
        /// <returns>Full label.</returns>
        public static string GetClientProgressLabel(Guid clientId, string label)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException(nameof(label));

            // Same "[id]." prefix that GetClientProgressLabels filters and strips.
            return $"[{clientId}].{label}";
        }

        /// <summary>
        /// Retrieve list of all labels of ProgressInformation which was created by this client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <returns>List of labels.</returns>
        public static IEnumerable<string> GetClientProgressLabels(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Returned lazily, so the filter runs each time the result is enumerated, against the
            // labels present at that moment.
            return ProgressInformation.GetProgressLables().Where(w => w.StartsWith($"[{clientId}].")).Select(s => s.Replace($"[{clientId}].", ""));
        }

        /// <summary>
        /// Get progress of specific label for client.
        /// </summary>
        /// <param name="clientId">The unique client id.</param>
        /// <param name="label">The label.</param>
        /// <returns>Progress.</returns>
        public static int GetProgress(Guid clientId, string label)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException(nameof(label));

            // The short label is turned back into the full client-scoped label before the lookup.
            return ProgressInformation.GetProgress(GetClientProgressLabel(clientId, label));
        }
    }
}
