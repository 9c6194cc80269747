using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// Reasons are keyed by a Guid per document or request.
    /// </summary>
    internal class AuthorityCommunicationProcessingResult<TResult, TResponseDetails>
    {
        /// <summary>
        /// The result of the operation
        /// </summary>
        internal TResult Result { get; set; }

        /// <summary>
        /// Reasons of the processing result
        /// </summary>
        internal IDictionary<Guid, AuthorityCommunicationProcessingStatus<TResponseDetails>> Reasons { get; set; }
    }
}
