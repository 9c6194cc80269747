using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// The whole reply together with its answers for each document.
    /// </summary>
    internal class AuthorityFinalResponse
    {
        /// <summary>
        /// Complete raw response from Authority
        /// </summary>
        public string RawResponse { get; set; }
        public List<AuthorityDocumentAnswer> DocumentAnswers { get; set; }
    }
}
