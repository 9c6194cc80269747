using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// Raised when the online state changes. Either identifier may be null if nothing was being
    /// sent at that point.
    /// </summary>
    public class AuthorityServiceOnlineStatusChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The document identifier which is currently being communicated.
        /// </summary>
        public Guid? CurrentDocumentIdentifier { get; set; }

        /// <summary>
        /// The request identifier which is currently being communicated.
        /// </summary>
        public Guid? CurrentRequestIdentifier { get; set; }
    }
}
