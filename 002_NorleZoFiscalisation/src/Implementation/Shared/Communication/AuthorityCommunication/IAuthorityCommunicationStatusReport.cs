namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication
{
    /// <summary>
    /// Counts of an authority communication's queue, for the client status report.
    /// </summary>
    public interface IAuthorityCommunicationStatusReport
    {
        int GetQueuedDocumentCount();

        int GetSentDocumentCount();

        bool HasLastFinishedDocumentError();
    }
}
