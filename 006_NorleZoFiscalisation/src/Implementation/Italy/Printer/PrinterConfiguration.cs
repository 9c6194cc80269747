using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    /// <summary>
    /// configuration for the italian fiscal printer
    /// </summary>
    public class PrinterConfiguration
    {
        /// <summary>
        /// printer short code for the calls
        /// </summary>
        public PrinterModel PrinterModel { get; set; }

        /// <summary>
        /// additional parameter for the printer
        /// </summary>
        public virtual List<ConfigurationParameter> PrinterParameter { get; set; } = new List<ConfigurationParameter>();
    }
}
