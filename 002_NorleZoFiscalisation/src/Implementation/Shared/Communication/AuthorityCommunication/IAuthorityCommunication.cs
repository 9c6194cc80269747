/*
 * Declares the calls the fiscal modules make on an authority communication: queuing or enqueuing a
 * document, listing document identifiers by status and date range, reading stored content, request
 * identifiers and raw responses, deleting documents and swapping cloud credentials. It also
 * carries the queue counts of IAuthorityCommunicationStatusReport and is disposable.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication
{
    /// <summary>
    /// Fiscalization authority communication as the modules use it (implemented by AuthorityCommunicationBase).
    /// </summary>
    /// <typeparam name="TResult">Processed response type from authorities</typeparam>
    public interface IAuthorityCommunication<TResult> : IAuthorityCommunicationStatusReport, IDisposable
    {
        /// <summary>
        /// Maps each document identifier with the given status to its nullable request identifier;
        /// the optional dates narrow the range.
        /// </summary>
        IDictionary<Guid, Guid?> GetDocumentIdentifiers(AuthorityDocumentStatus status, DateTimeOffset? fromDate = null, DateTimeOffset? tillDate = null);

        /// <summary>
        /// The same look-up, with the document date added to each entry.
        /// </summary>
        IDictionary<Guid, (Guid?, DateTimeOffset)> GetDocumentIdentifierAndDates(AuthorityDocumentStatus status, DateTimeOffset? fromDate = null, DateTimeOffset? tillDate = null);

        /// <summary>
        /// Returns the processed authority result; failures come back through error.
        /// </summary>
        TResult EnqueueDocument(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData, out CommunicationsErrorResponse error);

        bool IsServiceOffline();

        void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret);

        void AddDocumentToQueue(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData);

        void DeleteDocument(Guid documentIdentifier);

        AuthorityCommunicationTransferData GetAuthorityDocumentContent(Guid documentIdentifier);

        Guid GetRequestIdentifier(Guid documentIdentifier);

        string GetResponse(Guid requestIdentifier);
    }
}
