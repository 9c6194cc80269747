/*
 * Printer lottery state; the nullable counts can stay null rather than default to zero.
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
