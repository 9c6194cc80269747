using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// The identifier holds either a document id or an asynchronous request id, depending on the
    /// call.
    /// </summary>
    internal class AuthorityJournalEntry
    {
        /// <summary>
        /// GUID docuument or GUID asynchronous request
        /// </summary>
        internal Guid DocumentOrRequestIdentifier { get; set; }

        /// <summary>
        /// Journal date
        /// </summary>
        internal DateTimeOffset JournalDate { get; set; }

        /// <summary>
        /// Content of the journal entry in the fiscal memory
        /// </summary>
        internal string Content { get; set; }
    }
}
