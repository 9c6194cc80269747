/*
 * Supported Italian fiscal printer models, with implicit values 0 to 3 in declaration order.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    [DataContract]
    public enum PrinterModel
    {
        Epson_FP81,
        Epson_FP81II,
        Epson_FP90II,
        Epson_FP90III
    }
}
