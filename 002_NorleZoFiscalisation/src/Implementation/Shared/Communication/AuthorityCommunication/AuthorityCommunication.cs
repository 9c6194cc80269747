using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication
{
    /// <summary>
    /// Handles fiscalization authority communication.
    /// </summary>
    /// <typeparam name="TResult">Authority service call response to internal channels</typeparam>
    internal class AuthorityCommunication<TResult> : AuthorityCommunicationBase<TResult, object, IAuthorityCommunicationCountryImplementation<TResult, object>> where TResult : class
    {
        #region Private Fields

        private readonly ILogger _logger;
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes fiscalization authority communication.
        /// </summary>
        /// <param name="storage">Provider object for getting, pushing or deleting authority document to storage.</param>
        /// <param name="countrySpecificImplementation">Sends data to country fiscalization service</param>
        /// <param name="logger">ILogger</param>
        public AuthorityCommunication(IAuthorityCommunicationStorage storage,
            IAuthorityCommunicationCountryImplementation<TResult, object> countrySpecificImplementation, ILogger logger) : base(storage, countrySpecificImplementation, logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Determines whether the authority receiving service is offline or not.
        /// </summary>
        /// <returns><see langword="true" /> if the service is offline; otherwise, <see langword="false" /></returns>
        public override bool IsServiceOffline()
        {
            // In this synchronous mode there is no separate offline flag, so any document still in
            // Queued status counts as offline; a backlog of one or more makes this return true.
            return GetQueuedDocumentCount() > 0;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Set the state of the receiving service online/offline.
        /// </summary>
        /// <param name="isOffline">if set to <see langword="true" />, <see langword="false" /> if not.</param>
        protected override void SetServiceOffline(bool isOffline)
        {
            //Nothing to do in synchronous mode
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Queue document for communication, then report result from client authority communications.
        /// </summary>
        /// <param name="documentIdentifier"><see cref="Guid" /> of the document to be sent to authority communications.</param>
        /// <param name="documentTransferData">Data to be sent to party authorities.</param>
        /// <param name="error">Error indicating a communication issue with authorities</param>
        /// <returns>Authority communication result of country implementation provided</returns>
        public override TResult EnqueueDocument(
            Guid documentIdentifier,
            AuthorityCommunicationTransferData documentTransferData,
            out CommunicationsErrorResponse error)
        {
            //if service is offline before adding document to queue
            var wasOfflineBefore = IsServiceOffline();
            // The offline check must run before queuing, otherwise the new document itself would
            // make the service always look offline.
            AddDocumentToQueue(documentIdentifier, documentTransferData);
            // SendData sends every queued document, not only the new one, so older backlog goes
            // out in the same call.
            return SendData(documentIdentifier, wasOfflineBefore, out error);
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Send queued data to fiscalization authorities without adding documents to queue. Ignores
        /// country specific timing. In addition to a POS operation, prefer
        /// EnqueueDocument(Guid, AuthorityCommunicationTransferData, out CommunicationsErrorResponse)
        /// .
        /// </summary>
        /// <param name="documentIdentifier">
        /// Document identifier, indicating a subset of queued document identifier to
        /// resend or <see cref="Guid.Empty" /> to resend all queued documents.
        /// </param>
        /// <param name="isServiceOffline"><see langword="true" /> if service was offline before, <see langword="false" /> otherwise.</param>
        /// <param name="error">
        /// Object to provide error information encountered while sending queued data
        /// to authorities.
        /// </param>
        /// <returns>Authority communication result of country implementation provided</returns>
        internal TResult SendData(Guid documentIdentifier, bool isServiceOffline,
                    out CommunicationsErrorResponse error)
        {
            // Only the date part of each stored entry is kept; the request id is not needed to
            // build the chunks.
            var documentIdentifiersQueued = _communicationStorage.GetDocumentIdentifiers(AuthorityDocumentStatus.Queued)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Item2);

            // Reaching here with an empty queue means the caller did not enqueue first;
            // EnqueueDocument always adds one, so this only fires on direct calls.
            if (documentIdentifiersQueued.Count() == 0)
            {
                throw new System.InvalidOperationException("No files to send to authorities found.");
            }

            _logger.LogInformation($"{documentIdentifiersQueued.Count()} files to resend found.");

            // Guid.Empty as documentIdentifier means every chunk is processed but none is treated
            // as the current document's result.
            return ProcessDataChunked<TResult>(documentIdentifiersQueued, documentIdentifier, isServiceOffline, out error);
        }

        /// <summary>
        /// Processes the queued chunk <paramref name="response"/> from the authorities service.
        /// </summary>
        /// <typeparam name="T">Type which to convert the response to.</typeparam>
        /// <param name="response">The response from authority service to be processed.</param>
        /// <param name="currentDocumentIdentifier">
        /// Document identifier, indicating a subset of queued
        /// document identifier to resend or <see cref="Guid.Empty" /> to resend all
        /// queued documents. Using <see cref="Guid"/>.
        /// </param>
        /// <param name="chunk">Enumerable containing queued chunked document identifiers</param>
        /// <param name="requestIdentifier">Identifier used with chunked for processing.</param>
        /// <returns>Converted response <typeparamref name="T"/></returns>
        protected override T ProcessQueued<T>(string response,
            Guid currentDocumentIdentifier,
            IEnumerable<Guid> chunk,
            Guid requestIdentifier)
        {
            // The country implementation decides per document whether the answer is final; the
            // chunk is materialised so it receives a list.
            var result = _countrySpecificImplementation.ProcessResponse(response, currentDocumentIdentifier, chunk.ToList());
            var resultT = result.Result;
            //set documents to finished if processed correctly
            var finishedReasons = result.Reasons.Where(kvp => kvp.Value.IsFinished).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // Documents whose answer is not final stay Queued and are picked up again by a later
            // SendData call.
            var exceptionsCount = result.Reasons.Where(kvp => !kvp.Value.IsFinished).Count();
            if (finishedReasons.Count > 0)
            {
                // Each finished document keeps its error flag and its response details serialised
                // to JSON for the journal.
                SetStatusFromQueuedToFinished(finishedReasons.ToDictionary(kvp => kvp.Key, kvp => (kvp.Value.HasError, JsonConvert.SerializeObject(kvp.Value.ResponseDetails))), requestIdentifier, response);
            }

            if (exceptionsCount > 0)
            {
                _logger.LogInformation($"{exceptionsCount} documents in chunk are not finished and will need to be sent later as part of another batch.");
            }

            // The cast yields null when the country result is not a T, rather than throwing.
            return resultT as T;
        }

        #endregion Internal Methods
    }
}
