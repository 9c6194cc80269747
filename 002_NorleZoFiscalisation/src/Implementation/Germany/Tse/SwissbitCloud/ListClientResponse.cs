using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud
{
    /// <summary>
    /// List Clients result
    /// </summary>
    public class ListClientResponse
    {
        /// <summary>
        /// Client ID
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// Current state of the client (registered or deregistered)
        /// </summary>
        public string ClientState { get; set; }
        /// <summary>
        /// Time of the last state change
        /// </summary>
        public DateTime lastStateChange { get; set; }
    }
}
