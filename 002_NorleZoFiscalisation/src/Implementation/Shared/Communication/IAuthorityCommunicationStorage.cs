/*
 * Declares the storage in which an authority communication keeps its queue, journal and answers.
 * AddDocumentToQueue stores a document's transfer data. SetAccepted ties a request identifier to a
 * set of documents together with the authority's answer content, and SetFinished stores the final
 * response for that request. The getters read these back by document or request identifier, and
 * deletion marks, journal counts and cloud credentials are handled here as well.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    /// <summary>
    /// Queue and archive of the documents sent to an authority (local files or cloud database); the members
    /// LocalAuthorityCommunicationStorage and CloudAuthorityCommunicationStorage implement.
    /// </summary>
    internal interface IAuthorityCommunicationStorage
    {
        void AddDocumentToQueue(Guid documentIdentifier, AuthorityCommunicationTransferData documentTransferData);

        void SetAccepted(Guid requestIdentifier, IEnumerable<Guid> documentIdentifiers, string authorityResponseContent);

        void SetFinished(Guid requestIdentifier, AuthorityFinalResponse authorityFinalResponse);

        AuthorityCommunicationTransferData GetDocumentContent(Guid documentIdentifier, Guid? requestIdentifier = null);

        IEnumerable<AuthorityJournalEntry> GetQueuedDocumentJournalContent(Guid documentIdentifier);

        string GetAuthorityIntermediateResponse(Guid requestIdentifier);

        AuthorityFinalResponse GetAuthorityFinalResponse(Guid requestIdentifier);

        AuthorityFinalResponse GetLastFinalResponse();

        Guid GetRequestIdentifier(Guid documentIdentifier);

        /// <summary>
        /// Takes the same status flags as the IAuthorityCommunication look-ups; from and to default
        /// to null.
        /// </summary>
        IDictionary<Guid, (Guid? requestIdentifier, DateTimeOffset date)> GetDocumentIdentifiers(AuthorityDocumentStatus status, DateTimeOffset? from = null, DateTimeOffset? to = null);

        DateTimeOffset? GetDocumentDate(Guid documentIdentifier, Guid? requestIdentifier);

        bool IsDocumentDeleted(Guid documentIdentifier);

        void DeleteDocument(Guid documentIdentifier);

        /// <summary>
        /// Both identifiers are nullable, so an entry can be tied to a document, a request, both or
        /// neither.
        /// </summary>
        void AddJournalEntry(Guid? documentIdentifier, Guid? requestIdentifier, string content);

        /// <summary>
        /// Counts only the journal entries of the given queued document.
        /// </summary>
        int GetJournalEntryCountForQueuedDocument(Guid documentIdentifier);

        void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret);
    }
}
