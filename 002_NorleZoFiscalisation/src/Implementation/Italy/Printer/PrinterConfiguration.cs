/*
 * Printer settings for an Italian client: the printer model and a parameter list that starts empty
 * rather than null, so entries can be added at once.
 */
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public class PrinterConfiguration
    {
        public PrinterModel PrinterModel { get; set; }

        public virtual List<Parameter> PrinterParameter { get; set; } = new List<Parameter>();
    }
}
