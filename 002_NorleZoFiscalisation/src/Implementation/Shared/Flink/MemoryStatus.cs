namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    /// <summary>
    /// MemorySize stays null when the device reply carries no total size, as for Romania and Kazakhstan.
    /// </summary>
    public class MemoryStatus
    {
        public int MemoryLeft { get; set; }
        public int? MemorySize { get; set; }
    }
}
