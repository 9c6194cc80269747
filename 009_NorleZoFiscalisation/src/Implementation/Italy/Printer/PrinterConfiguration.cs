/*
 * Pairs an Italian printer model with its list of configuration parameters.
 */
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public class PrinterConfiguration
    {
        public PrinterModel PrinterModel { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller sets null; it is virtual, so
        /// subclasses may override it.
        /// </summary>
        public virtual List<ConfigurationParameter> PrinterParameter { get; set; } = new List<ConfigurationParameter>();
    }
}
