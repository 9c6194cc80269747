/*
 * Four printer models that the Italy printer namespace can select among.
 */
namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public enum PrinterModel
    {
        Epson_FP81,
        Epson_FP81II,
        Epson_FP90II,
        Epson_FP90III
    }
}
