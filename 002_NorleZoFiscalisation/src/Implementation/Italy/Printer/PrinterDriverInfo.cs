/*
 * Pairs a printer model with the configuration parameters it accepts, as returned by
 * PrinterBase.GetPrinterDriverInfos.
 */
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public class PrinterDriverInfo
    {
        public PrinterModel PrinterModel { get; set; }

        public List<ParameterInfo> Parameters { get; set; }
    }
}
