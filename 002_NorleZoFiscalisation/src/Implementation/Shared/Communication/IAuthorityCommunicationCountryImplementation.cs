using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    /// <summary>
    /// Country protocol of an authority communication: sends a chunk of queued documents and reads the answer
    /// (AuthorityCommunicationCountryImplementationBase implements it).
    /// </summary>
    internal interface IAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>
    {
        CommunicationsResponse SendData(DocumentIdentifiersToSend documentIdentifiers, Guid currentDocumentIdentifier, Guid requestIdentifier);

        IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier);

        TResult RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers);

        AuthorityCommunicationProcessingResult<TResult, object> ProcessResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers);
    }

    /// <summary>
    /// Country protocol where the authority first accepts a request and the final answer is polled later.
    /// </summary>
    internal interface IAsyncAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult> : IAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>
    {
        bool IsFiscalClientInitialised { get; }

        (string, CommunicationsErrorResponse) PollForData(Guid? requestId, IEnumerable<Guid> documentIdentifiers);

        AuthorityCommunicationProcessingResult<TIntermediateResult, object> ProcessIntermediateResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers);

        TResult RespondToPollingConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers);

        void OnBackgroundWorkerCheckingQueue();
    }
}
