using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// Represents result of fiscalization communication
    /// </summary>
    public class CommunicationsResponse
    {
        /// <summary>
        /// Raw XML that was returned by the authority service, useful if we need to return something specific.
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// Error resonse
        /// </summary>
        public CommunicationsErrorResponse Error { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="CommunicationsResponse"/> with <paramref name="response"/>
        /// </summary>
        /// <param name="response">The raw XML data that was returned by the authority service</param>
        public CommunicationsResponse(string response) : this(response, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="CommunicationsResponse"/> for error response.
        /// </summary>
        /// <param name="response">The raw XML data that was returned by the authority service</param>
        /// <param name="error">Error response</param>
        public CommunicationsResponse(string response, CommunicationsErrorResponse error) : this(response, error, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="CommunicationsResponse"/> for error response.
        /// </summary>
        /// <param name="response">The raw XML data that was returned by the authority service</param>
        /// <param name="error">Error response</param>
        /// <param name="requestIdentifier">Identifier of the request for async communication, otherwise fake request identifier if one does not exist (for synchronous calls we should have main request identifier as well)</param>
        public CommunicationsResponse(string response, CommunicationsErrorResponse error, string requestIdentifier)
        {
            // requestIdentifier is accepted but not stored.
            Response = response;
            Error = error;
        }
    }
}
