using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// Result for one document taken from an authority reply.
    /// </summary>
    internal class AuthorityDocumentAnswer
    {
        /// <summary>
        /// GUID of the document
        /// </summary>
        public Guid DocumentIdentifier { get; set; }

        /// <summary>
        /// DateTime of current entity
        /// </summary>
        public DateTimeOffset EntityDateTime { get; set; }

        /// <summary>
        /// Indicates whether there was an error during transmission or not
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// Entire XML response from Authority
        /// </summary>
        public string ResponseDetails { get; set; }

    }
}
