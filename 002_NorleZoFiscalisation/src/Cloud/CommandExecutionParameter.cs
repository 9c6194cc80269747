namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// Payload of a "PushConfiguration" direct method from the IoT hub; the push itself tells the
    /// client to fetch its configuration from the cloud, so no member is read.
    /// </summary>
    public class CommandExecutionParameter
    {
    }
}
