using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Types
{
    /// <summary>
    /// State of a document in the authority communication storage; flags, so several states can be queried at once.
    /// </summary>
    [Flags]
    public enum AuthorityDocumentStatus
    {
        Queued = 1,
        Sent = 2,
        Success = 4,
        Error = 8,
        /// <summary>Not yet sent to the authority.</summary>
        Pending = Queued,
        /// <summary>Sent, the authority's final answer still missing.</summary>
        ResponseNotConfirmed = Sent
    }

    /// <summary>
    /// Kind of a communication error (CommunicationsErrorResponse.GetErrorType).
    /// </summary>
    public enum AuthorityCommunicationError
    {
        NoError,
        ConnectionError,
        ClientError,
        ServerError,
        NotFinished,
        ValidationError,
        UnknownError
    }
}
