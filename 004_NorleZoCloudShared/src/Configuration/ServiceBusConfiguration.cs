/*
 * Settings holder for a service bus connection string and default queue name.
 */
namespace NorleZo.Cloud.Shared.Configuration
{
    public class ServiceBusConfiguration
    {
        public string ConnectionString { get; set; }

        public string DefaultQueueName { get; set; }
    }
}
