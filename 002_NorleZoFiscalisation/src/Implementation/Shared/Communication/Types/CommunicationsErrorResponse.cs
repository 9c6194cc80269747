namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Types
{
    /// <summary>
    /// Represents the result of communicating with the fiscalization authority
    /// </summary>
    public class CommunicationsErrorResponse
    {
        /// <summary>
        /// Response status allowing to determine the error type. NO_ERRROR (0).
        /// </summary>
        public const int NO_ERROR_STATUS_CODE = 0;

        /// <summary>
        /// Response status code used when the connection could not be established. CONNECTION_ERROR (-1).
        /// </summary>
        public const int CONNECTION_ERROR_STATUS_CODE = -1;

        /// <summary>
        /// For asynchronous endpoints
        /// </summary>
        public const int NOT_FINISHED_STATUS_CODE = 900;

        /// <summary>
        /// The status of the communication with the fiscalization authority
        /// </summary>
        public int StatusCode {  get; set; }

        /// <summary>
        /// Service was offline so we have faked this response. 
        /// We need it as the system needs to know if it should process journal or not.
        /// 
        /// Offline → Online then we are setting from true to false
        /// </summary>
        public bool ServiceWasOfflineBefore { get; private set; }

        /// <summary>
        /// Response error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Complete response XML that has been returned by the authority
        /// </summary>
        public string RawResponse { get; set; }

        /// <summary>
        /// Communications error response, contains status code and error message, as well as the raw response returned by the authority.
        /// </summary>
        /// <param name="statusCode">Status code returned</param>
        /// <param name="error">Error message returned by the authority</param>
        /// <param name="rawResponse">Raw response obtained from the authority</param>
        public CommunicationsErrorResponse(int statusCode, string error, string rawResponse)
        {
            StatusCode = statusCode;
            Error = error;
            RawResponse = rawResponse;
        }

        /// <summary>
        /// Communications error response, contains status code and error message.
        /// </summary>
        /// <param name="statusCode">Status code returned</param>
        /// <param name="error">Error message returned by the authority</param>
        public CommunicationsErrorResponse(int statusCode, string error) : this(statusCode, error, string.Empty)
        {

        }

        /// <summary>
        /// Communications error response, contains status code and error message.
        /// </summary>
        public CommunicationsErrorResponse() : this(NO_ERROR_STATUS_CODE, string.Empty)
        {

        }

        /// <summary>
        /// Returns string representation of the object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // GetErrorType is recomputed on each call, so the text always matches the current
            // StatusCode and Error.
            return $"{this.GetErrorType().ToString()} ({StatusCode}): {Error}";
        }

        /// <summary>
        /// Returns the AuthorityCommunicationErrorType based on the StatusCode.
        /// </summary>
        public AuthorityCommunicationError GetErrorType()
        {
            // Checks run in this order, so 0 and -1 are matched before the HTTP ranges and 900 is
            // reached only because it lies outside 400 to 599. For example 404 gives ClientError,
            // 503 gives ServerError, and 200 with a non-empty Error gives ValidationError.
            if (StatusCode == NO_ERROR_STATUS_CODE)
                return AuthorityCommunicationError.NoError;
            else if (StatusCode == CONNECTION_ERROR_STATUS_CODE)
                return AuthorityCommunicationError.ConnectionError;
            else if (StatusCode >= 400 && StatusCode < 500)
                return AuthorityCommunicationError.ClientError;
            else if (StatusCode >= 500 && StatusCode < 600)
                return AuthorityCommunicationError.ServerError;
            else if (StatusCode == NOT_FINISHED_STATUS_CODE)
                return AuthorityCommunicationError.NotFinished;
            else if (!string.IsNullOrEmpty(Error))
                return AuthorityCommunicationError.ValidationError;
            else
                return AuthorityCommunicationError.UnknownError;
        }

        /// <summary>
        /// Marks that this response was built while the service was offline. Callers read the flag
        /// to decide whether the journal still needs processing.
        /// </summary>
        public void SetServiceWasOfflineBefore()
        {
            this.ServiceWasOfflineBefore = true;
        }

        /// <summary>
        /// Clears the flag again once the service is reachable.
        /// </summary>
        public void SetServiceWasOnlineBefore()
        {
            this.ServiceWasOfflineBefore = false;
        }
    }
}
