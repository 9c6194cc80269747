namespace NorleZo.Fiscalisation.Implementation.Canada.Model
{
    /// <summary>
    /// What the vendor cloud keeps of a Canadian terminal (configuration/ca/terminalInsights/{clientId}): the device
    /// identifier WEB-SRM assigned to it.
    /// </summary>
    public class TerminalInsightsCanada
    {
        public string DeviceIdentifier { get; set; }
    }
}
