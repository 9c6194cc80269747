/*
 * Epson printer models for Italy, numbered 0 to 7; several names join more than one model.
 */
namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public enum PrinterModel
    {
        Epson_FP81 = 0,
        Epson_FP81II = 1,
        Epson_FP90II = 2,
        Epson_FP90III = 3,
        Epson_FP81II_FP90III = 4,
        Epson_FP81II_FP90III_FP90_10 = 5,
        Epson_FP90III_Simplified = 6,
        Epson_FP90III_Simplified_LotteryCodes = 7
    }
}
