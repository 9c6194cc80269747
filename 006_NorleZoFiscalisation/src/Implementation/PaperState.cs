/*
 * Three paper states: ok, running low, and out, numbered 0 to 2.
 */
namespace NorleZo.Fiscalisation.Implementation
{
    public enum PaperState
    {
        Ok,
        LessPaper,
        PaperOut
    }
}
