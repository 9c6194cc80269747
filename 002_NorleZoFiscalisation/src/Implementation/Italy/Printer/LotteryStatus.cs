/*
 * Carries the lottery status returned by PrinterBase.GetLotteryStatus; its counts are nullable and
 * may stay unset.
 */
namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public class LotteryStatus
    {
        public int? CodesAvailable { get; set; }
        public bool Activated { get; set; }
        public int? RejectedItems { get; set; }
        public string Status { get; set; }
    }
}
