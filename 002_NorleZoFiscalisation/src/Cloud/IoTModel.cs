namespace NorleZo.Fiscalisation.Cloud
{
    /// <summary>
    /// The cloud's answer to masterdata/terminals/{id}/iotAccess: the client's IoT hub access key
    /// (encrypted) and how often it reports its status.
    /// </summary>
    public class IoTModel
    {
        public string AccessKey { get; set; }

        public double StatusReportMinimumIntervalInMinutes { get; set; }
    }
}
