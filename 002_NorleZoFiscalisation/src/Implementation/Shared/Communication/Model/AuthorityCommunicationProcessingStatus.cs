/*
 * Holds one processed item's outcome from authority communication: an error flag, a finished flag
 * and typed response details, all set together by the constructor but still writable afterwards.
 */
namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    internal class AuthorityCommunicationProcessingStatus<TResponseDetails>
    {
        internal AuthorityCommunicationProcessingStatus(bool hasError, bool isFinished, TResponseDetails responseDetails)
        {
            HasError = hasError;
            IsFinished = isFinished;
            ResponseDetails = responseDetails;
        }

        internal bool HasError { get; set; }
        internal bool IsFinished { get; set; }
        internal TResponseDetails ResponseDetails { get; set; }
    }
}
