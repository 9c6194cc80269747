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
    /// Base for fiscalization authority communication.
    /// </summary>
    /// <typeparam name="TResult">Authority service call response to internal channels</typeparam>
    /// <typeparam name="TIntermediateResult">
    /// Service call result model object transferred between
    /// <typeparamref name="TResult"/> and actual communication channel.
    /// </typeparam>
    /// <typeparam name="TAuthorityCommunicationCountryImplementation">
    /// Access and processing of authority channel
    /// object implementing IAuthorityCommunicationCountryImplementation
    /// </typeparam>
    internal abstract class AuthorityCommunicationBase<TResult, TIntermediateResult, TAuthorityCommunicationCountryImplementation>
        : IAuthorityCommunication<TResult>, IAuthorityCommunicationStatusReport, IDisposable
        where TResult : class
        where TIntermediateResult : class
        where TAuthorityCommunicationCountryImplementation: class, IAuthorityCommunicationCountryImplementation<TResult, TIntermediateResult>
    {
        #region Protected Fields

        /// <summary>
        /// Access and storage interface object implemented for selected data storage environment.
        /// </summary>
        protected readonly IAuthorityCommunicationStorage _communicationStorage;
        /// <summary>
        /// Access and processing of authority country channel object.
        /// </summary>
        protected readonly TAuthorityCommunicationCountryImplementation _countrySpecificImplementation;

        #endregion Protected Fields

        #region Private Fields

        private readonly ILogger _logger;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes fiscalization authority communication.
        /// </summary>
        /// <param name="communicationStorage">
        /// Provider object for getting, pushing or deleting
        /// authority document to storage.
        /// </param>
        /// <param name="countrySpecificImplementation">Sends data to country fiscalization service.</param>
        /// <param name="logger">ILogger</param>
        public AuthorityCommunicationBase(IAuthorityCommunicationStorage communicationStorage, TAuthorityCommunicationCountryImplementation countrySpecificImplementation, ILogger logger)
        {
            _communicationStorage = communicationStorage ?? throw new ArgumentNullException(nameof(communicationStorage));
            _countrySpecificImplementation = countrySpecificImplementation ?? throw new ArgumentNullException(nameof(countrySpecificImplementation));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Dispose all managed objects if any.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Gets all documents with the given status in storage.
        /// </summary>
        /// <returns>Enumerable containing all found document identifier and their request id.</returns>
        public IDictionary<Guid, Guid?> GetDocumentIdentifiers(
            AuthorityDocumentStatus status,
            DateTimeOffset? fromDate = null,
            DateTimeOffset? tillDate = null)
        {
            return
                _communicationStorage.GetDocumentIdentifiers(status, fromDate, tillDate)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Item1);
        }

        /// <summary>
        /// Gets all document identifiers with their date in storage.
        /// </summary>
        /// <returns>Enumerable containing all found document identifier, their request id and date.</returns>
        public IDictionary<Guid, (Guid?, DateTimeOffset)> GetDocumentIdentifierAndDates(
            AuthorityDocumentStatus status,
            DateTimeOffset? fromDate = null,
            DateTimeOffset? tillDate = null)
        {
            return
                _communicationStorage.GetDocumentIdentifiers(status, fromDate, tillDate);
        }

        /// <summary>
        /// Queue document for communication, then report result from client authority communications.
        /// </summary>
        /// <param name="documentIdentifier"><see cref="Guid" /> of the document to be sent to authority communications.</param>
        /// <param name="documentTransferData">Data to be sent to party authorities.</param>
        /// <param name="error">Error indicating a communication issue with authorities</param>
        /// <returns>Result depending on authority communications and TResult</returns>
        public abstract TResult EnqueueDocument(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData, out CommunicationsErrorResponse error);

        /// <summary>
        /// Determines whether the authority receiving service is offline or not.
        /// </summary>
        /// <returns>'true' if the service is offline; otherwise, 'false'</returns>
        public abstract bool IsServiceOffline();

        /// <summary>
        /// Updates the cloud credentials.
        /// </summary>
        /// <param name="cloudApiKey">The cloud API key.</param>
        /// <param name="cloudApiSecret">The cloud API secret.</param>
        public virtual void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret)
        {
            _communicationStorage.UpdateCloudCredentials(cloudApiKey, cloudApiSecret);
        }

        /// <summary>
        /// Add document to queue.
        /// </summary>
        /// <param name="documentIdentifier">Document identifier.</param>
        /// <param name="documentTransferData">Authority communication transfer data object.</param>
        public void AddDocumentToQueue(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData)
        {
            _communicationStorage.AddDocumentToQueue(documentIdentifier, documentTransferData);
        }

        /// <summary>
        /// Gets queued document count.
        /// </summary>
        /// <returns>Number of documents queued.</returns>
        public int GetQueuedDocumentCount()
        {
            // Both this and the sent count read the full identifier set from storage on each call.
            return _communicationStorage.GetDocumentIdentifiers(AuthorityDocumentStatus.Queued).Count;
        }

        /// <summary>
        /// Gets sent document count.
        /// </summary>
        /// <returns>Number of documents not answered from authorities yet.</returns>
        public int GetSentDocumentCount()
        {
            return _communicationStorage.GetDocumentIdentifiers(AuthorityDocumentStatus.Sent).Count;
        }

        /// <summary>
        /// Checks if the last document finished in authority communication system (accepted/finished) contained an
        /// error.
        /// </summary>
        /// <returns><see langword="true" /> if the last finished document contained an error; otherwise <see langword="false" /></returns>
        public bool HasLastFinishedDocumentError()
        {
            // Returns false when there is no final response, no answers, or no answers at all;
            // otherwise the answer with the newest entity date decides.
            return _communicationStorage.GetLastFinalResponse()?.DocumentAnswers?.OrderByDescending(da => da.EntityDateTime).FirstOrDefault()?.HasError ?? false;
        }

        /// <summary>
        /// Deletes the document from storage.
        /// </summary>
        /// <param name="documentIdentifier">Document identifier of the document to delete.</param>
        public void DeleteDocument(Guid documentIdentifier)
        {
            _communicationStorage.DeleteDocument(documentIdentifier);
        }

        /// <summary>
        /// Gets the authority document.
        /// </summary>
        /// <returns>Authority document sent or received
        /// <see cref="AuthorityCommunicationTransferData" />.
        /// </returns>
        public AuthorityCommunicationTransferData GetAuthorityDocumentContent(Guid documentIdentifier)
        {
            return _communicationStorage.GetDocumentContent(documentIdentifier);
        }

        /// <summary>
        /// Gets the request identifier for information retrieval and synchronization.
        /// </summary>
        /// <param name="documentIdentifier">
        /// Document identifier, indicating a subset of queued
        /// document identifier to resend or <see cref="Guid.Empty"/>
        /// to resend all queued documents.
        /// </param>
        /// <returns>Request identifier, a <see cref="Guid" /></returns>
        public Guid GetRequestIdentifier(Guid documentIdentifier)
        {
            return _communicationStorage.GetRequestIdentifier(documentIdentifier);
        }

        /// <summary>
        /// Gets the response for request identifier.
        /// </summary>
        /// <param name="requestIdentifier">Provided by previous call to <see cref="GetRequestIdentifier" />.</param>
        /// <returns>Response</returns>
        public string GetResponse(Guid requestIdentifier)
        {
            // Null when no final response is stored for this request id yet.
            return _communicationStorage.GetAuthorityFinalResponse(requestIdentifier)?.RawResponse;
        }

        /// <summary>
        /// Gets the intermediate response (acceptance) for request identifier.
        /// </summary>
        /// <param name="requestIdentifier">Provided by previous call to <see cref="GetRequestIdentifier" />.</param>
        /// <returns>Intermediate response</returns>
        public string GetIntermediateResponse(Guid requestIdentifier)
        {
            return _communicationStorage.GetAuthorityIntermediateResponse(requestIdentifier);
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Set the state of the receiving service online/offline.
        /// </summary>
        /// <param name="isOffline">if set to <see langword="true" />, <see langword="false" /> if not.</param>
        protected abstract void SetServiceOffline(bool isOffline);

        /// <summary>
        /// Processes the queued chunk <paramref name="response"/> from the authorities service.
        /// </summary>
        /// <typeparam name="T">Type which to convert the response to.</typeparam>
        /// <param name="response">Data response from authority service.</param>
        /// <param name="currentDocumentIdentifier">
        /// Document identifier to be processed based on
        /// requestIdentifier.
        /// </param>
        /// <param name="chunk">Enumerable containing document identifiers of document in request.</param>
        /// <param name="requestIdentifier">Identifier for all documents in this request.</param>
        /// <returns>Converted response with type T</returns>
        protected abstract T ProcessQueued<T>(string response, Guid currentDocumentIdentifier, IEnumerable<Guid> chunk, Guid requestIdentifier) where T : class;

        /// <summary>
        /// Process queued data to fiscalization authorities behaving according to country
        /// specific timing. In addition to a POS operation, prefer
        /// EnqueueDocument(Guid, AuthorityCommunicationTransferData, out CommunicationsErrorResponse)
        /// .
        /// </summary>
        /// <param name="queuedDocumentsToSend">Queued documents dictionary.</param>
        /// <param name="currentDocumentIdentifier">
        /// Document identifier, indicating a subset of queued
        /// document identifier to resend or <see cref="Guid.Empty" /> to resend all
        /// queued documents.
        /// </param>
        /// <param name="isServiceOffline"><see langword="true" /> if service was offline previously, otherwise <see langword="false" /></param>
        /// <param name="error">
        /// Object to provide error information encountered while sending
        /// queued data to authorities.
        /// </param>
        /// <returns>Authority communication result of country implementation provided</returns>
        protected T ProcessDataChunked<T>(IDictionary<Guid, DateTimeOffset> queuedDocumentsToSend,
                    Guid currentDocumentIdentifier, bool isServiceOffline, out CommunicationsErrorResponse error) where T:class
        {
            // The country implementation owns ordering and chunk size; chunks are sent one after
            // another in that order.
            var chunkedDocuments = _countrySpecificImplementation.OrderAndSplitQueue(queuedDocumentsToSend, currentDocumentIdentifier);

            // Stays null unless a chunk contains the current document or a connection error
            // produces a result.
            T result = default;

            // A fresh error object is used so the error stays empty when there are no chunks;
            // each chunk replaces it with its own outcome.
            error = new CommunicationsErrorResponse();
            foreach (var chunk in chunkedDocuments)
            {
                try
                {
                    // Guid.Empty never matches, so with a full resend the result is only set on a
                    // connection error.
                    var hasCurrentDocumentIdentifier = currentDocumentIdentifier != Guid.Empty && chunk.Contains(currentDocumentIdentifier);
                    string response;
                    // Each chunk gets its own request id, which later links its documents to the
                    // stored intermediate and final responses.
                    var requestIdentifier = Guid.NewGuid();
                    var responseToSend = _countrySpecificImplementation.SendData(new DocumentIdentifiersToSend(chunk), currentDocumentIdentifier, requestIdentifier);
                    response = responseToSend.Response;
                    error = responseToSend.Error ?? new CommunicationsErrorResponse();
                    var errorResult = error.GetErrorType();
                    // Connection and server errors stop the whole loop: later chunks are not sent
                    // and all documents stay Queued for a retry.
                    if (errorResult == AuthorityCommunicationError.ConnectionError || errorResult == AuthorityCommunicationError.ServerError)
                    {
                        // A status code of -1 means no HTTP answer was received, so no code is
                        // shown in the log.
                        var codeToThrow = error.StatusCode != -1
                            ? $" (HttpStatusCode {error.StatusCode})"
                            : "";
                        _logger.LogWarning($"Connection to authorities system broken" + codeToThrow + ", try to send files later.");
                        // Only the change from online to offline is flagged, so the caller can
                        // tell a new outage from one already known.
                        if (!isServiceOffline)
                        {
                            error.SetServiceWasOnlineBefore();
                            SetServiceOffline(true);
                        }
                        foreach (var documentIdentifier in chunk)
                        {
                            // The raw error body is journaled when present, otherwise just the
                            // error type name.
                            var serializedError = string.IsNullOrEmpty(error.RawResponse) ? errorResult.ToString() : error.RawResponse;
                            _communicationStorage.AddJournalEntry(documentIdentifier, null, serializedError);
                        }
                        // The answer is for the document being stored (still queued), not for the older queued document whose chunk failed first.
                        var connectionProblemResult = _countrySpecificImplementation.RespondToConnectionError(currentDocumentIdentifier != Guid.Empty ? new[] { currentDocumentIdentifier } : chunk);
                        result = connectionProblemResult as T;
                        break;
                    }

                    // Any answer that is not a connection or server error means the service is
                    // reachable again.
                    if (isServiceOffline)
                    {
                        error.SetServiceWasOfflineBefore();
                    }
                    SetServiceOffline(false);
                    // Rejected chunks are finished with the error flag set and empty details, so
                    // they are not resent; without a response body they stay Queued.
                    if (errorResult == AuthorityCommunicationError.ValidationError || errorResult == AuthorityCommunicationError.ClientError)
                    {
                        _logger.LogError(error.ToString());
                        if (!string.IsNullOrEmpty(response))
                        {
                            SetStatusFromQueuedToFinished(chunk.ToDictionary(x => x, x => (true, "")), requestIdentifier, response);
                        }
                        continue;
                    }

                    try
                    {
                        var queued = ProcessQueued<T>(response, currentDocumentIdentifier, chunk, requestIdentifier);
                        if (hasCurrentDocumentIdentifier)
                        {
                            result = queued;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error processing authority response.");
                        // Rethrown so the outer handler logs it again and stops all remaining
                        // chunks.
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error sending data to authorities");
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the status from queued to finished, indicating a final answer from
        /// authority service.
        /// </summary>
        /// <param name="documents">
        /// Dictionary with document identifiers and if they have an
        /// error or not.
        /// </param>
        /// <param name="requestIdentifier">Identifier for all documents in this request.</param>
        /// <param name="rawResponseFromAuthority">Raw response from the authority.</param>
        protected void SetStatusFromQueuedToFinished(
            IDictionary<Guid, (bool, string)> documents,
            Guid requestIdentifier,
            string rawResponseFromAuthority)
        {
            // The documents are marked accepted first, then finished, matching the order the
            // asynchronous path goes through.
            _communicationStorage.SetAccepted(requestIdentifier, documents.Keys, rawResponseFromAuthority);
            SetStatusFromAcceptedToFinished(documents, requestIdentifier, rawResponseFromAuthority);
        }

        /// <summary>
        /// Sets the status from accepted to finished.
        /// </summary>
        /// <param name="documents">Dictionary with document identifiers and if they have an error or not.</param>
        /// <param name="requestIdentifier">Identifier for all documents in this request.</param>
        /// <param name="rawResponseFromAuthority">
        /// Raw response from the authority for
        /// journaling.
        /// </param>
        protected void SetStatusFromAcceptedToFinished(
            IDictionary<Guid, (bool, string)> documents,
            Guid requestIdentifier,
            string rawResponseFromAuthority)
        {
            var finalAnswer = new AuthorityFinalResponse()
            {
                RawResponse = rawResponseFromAuthority,
                DocumentAnswers = documents.Select(document =>
                {
                    var answer = new AuthorityDocumentAnswer
                    {
                        DocumentIdentifier = document.Key,
                        EntityDateTime = _communicationStorage.GetDocumentDate(document.Key, requestIdentifier) ?? DateTimeOffset.MinValue,
                        HasError = document.Value.Item1,
                        ResponseDetails = document.Value.Item2
                    };
                    return answer;
                }).ToList()
            };

            _communicationStorage.SetFinished(requestIdentifier, finalAnswer);
        }

        #endregion Protected Methods
    }
}
