using System;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    /// <summary>
    /// Parameters for GetLogEvents
    /// </summary>
    public class GetLogEventsParameter
    {
        /// <summary>
        /// Refers to LogEvents.terminalid
        /// </summary>
        public Guid? Terminalid { get; set; }

        /// <summary>
        /// Refers to LogEvents.LogGroup
        /// </summary>
        public List<LogGroups> LogGroups { get; set; }

        /// <summary>
        /// Refers to LogEvents.LogType
        /// </summary>
        public List<LogTypes> LogTypes { get; set; }

        /// <summary>
        /// Refers to LogEvents.LogLevel
        /// </summary>
        public List<LogLevels> LogLevels { get; set; }

        /// <summary>
        /// Refers to LogEvents.TriggerSource
        /// </summary>
        public TriggerSources? TriggerSource { get; set; }

        /// <summary>
        /// Refers to LogEvents.LogMessage
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// Refers to LogEvents.CreatedAt. Will search in the lower bound
        /// </summary>
        public DateTimeOffset? CreatedFrom { get; set; }

        /// <summary>
        /// Refers to LogEvents.CreatedAt. Will search in the upper bound
        /// </summary>
        public DateTimeOffset? CreatedTo { get; set; }

        /// <summary>
        /// Refers to LogEvents.ReceivedAt. Will search in the lower bound
        /// </summary>
        public DateTimeOffset? ReceivedFrom { get; set; }

        /// <summary>
        /// Refers to LogEvents.ReceivedAt. Will search in the upper bound
        /// </summary>
        public DateTimeOffset? ReceivedTo { get; set; }

        /// <summary>
        /// Refers to LogEvents.CreatedByUser
        /// </summary>
        public string CreatedByUser { get; set; }

        /// <summary>
        /// Refers to LogEvents.CreatedFrom
        /// </summary>
        public CreatedSources? CreatedFromSource { get; set; }

        /// <summary>
        /// How many results should be shown on one page
        /// </summary>
        public int? PageSize { get; set; }

        /// <summary>
        /// On which page should the data begin
        /// </summary>
        public int? PageOffset { get; set; }

        /// <summary>
        /// Authentication User Id
        /// </summary>
        public Guid PrincipalId { get; set; }

        /// <summary>
        /// Validates the input parameters.
        /// </summary>
        public void Validate()
        {
            // Bounds are checked only when both ends of a pair are set; an open-ended range such
            // as CreatedFrom alone always passes.
            if(CreatedFrom != null && CreatedTo != null)
            {
                // Equal bounds are allowed, so CreatedFrom == CreatedTo passes.
                if(CreatedFrom > CreatedTo)
                   throw new ArgumentException("CreatedFrom should be lower than CreatedTo");
            }

            // Same rule as the created range, applied independently to the received range.
            if(ReceivedFrom != null && ReceivedTo != null)
            {
                if(ReceivedFrom > ReceivedTo) throw new ArgumentException("ReceivedFrom should be lower than ReceivedTo");
            }
        }
    }
}
