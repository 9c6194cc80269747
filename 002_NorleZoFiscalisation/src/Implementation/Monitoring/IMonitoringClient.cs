namespace NorleZo.Fiscalisation.Implementation.Monitoring
{
    /// <summary>
    /// Sends monitoring log events of a client to the cloud.
    /// </summary>
    public interface IMonitoringClient
    {
        void SaveLogEvent(LogEventParameter logEventParameter);
    }
}
