/*
 * Holds payment terms: the days until payment is due, plus an optional discount with its own day
 * limit and an optional late-payment penalty rate, which stay null when the constructor is not
 * given them.
 */
namespace NorleZo.Fiscalisation.Model
{
  public class PaymentTerms
  {
    public PaymentTerms()
    {
    }

    public PaymentTerms(int dueDateDays, int? discountDueDays = null, decimal? discount = null, decimal? latePaymentPenaltyRate = null)
    {
      this.DueDateDays = dueDateDays;
      this.DiscountDueDays = discountDueDays;
      this.Discount = discount;
      this.LatePaymentPenaltyRate = latePaymentPenaltyRate;
    }

    public int DueDateDays { get; set; }

    public decimal? Discount { get; set; }

    public int? DiscountDueDays { get; set; }

    public decimal? LatePaymentPenaltyRate { get; set; }
  }
}
