using System;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    /// <summary>
    /// The fiscal printer contract with the Flink management commands (closing, time, reports, memory).
    /// </summary>
    public interface IFlinkFiscalPrinter : IFiscalPrinter
    {
        string SendClosing();
        string SynchronizeTime();
        MemoryStatus GetMemoryStatus();
        string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate);
        string ExportZReportByBlock(uint fromBlock, uint toBlock);
        string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo);
    }
}
