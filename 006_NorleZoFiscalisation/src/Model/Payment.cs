using NorleZo.Fiscalisation.Model.Document;
using System;


namespace NorleZo.Fiscalisation.Model
{
  /// <summary>
  /// A payment's identity is its readable identifier, currency and payment type; amounts, caption,
  /// voucher and tax fields do not take part in equality.
  /// </summary>
  public class Payment : IEquatable<Payment>
  {
    public string CurrencyIsoCode { get; set; }

    public decimal Amount { get; set; }

    public string UniqueReadablePaymentIdentifier { get; set; }

    public decimal ForeignAmount { get; set; }

    public decimal ForeignAmountExchangeRate { get; set; }

    public bool IsCash { get; set; }

    public string Caption { get; set; }

    public PaymentType PaymentType { get; set; }

    public string VoucherId { get; set; }

    public int? VatIdentification { get; set; }

    public decimal? VatPercent { get; set; }

    public decimal? TaxValue { get; set; }

    /// <summary>
    /// Carries over only identity, amounts and caption; VoucherId, VatIdentification, VatPercent,
    /// TaxValue and IsCash are not copied onto the document payment.
    /// </summary>
    public NorleZo.Fiscalisation.Model.Document.DocumentPayment ToDocumentPayment()
    {
      return new DocumentPayment()
      {
        Amount = this.Amount,
        Caption = this.Caption,
        CurrencyIsoCode = this.CurrencyIsoCode,
        ForeignAmount = this.ForeignAmount,
        ForeignAmountExchangeRate = this.ForeignAmountExchangeRate,
        UniqueReadablePaymentIdentifier = this.UniqueReadablePaymentIdentifier,
        PaymentType = new PaymentType?(this.PaymentType)
      };
    }

    public bool Equals(Payment other)
    {
      // Equal identity with different amounts still compares equal, so two partial payments with
      // the same identifier match.
      return (object) other != null && (other.UniqueReadablePaymentIdentifier == this.UniqueReadablePaymentIdentifier && other.CurrencyIsoCode == this.CurrencyIsoCode && this.PaymentType == other.PaymentType);
    }

    public override bool Equals(object obj)
    {
      return obj != null && obj is Payment && this.Equals((Payment) obj);
    }

    /// <summary>
    /// Lets a Payment be matched against a DocumentPayment by the same three identity fields.
    /// </summary>
    public bool Equals(NorleZo.Fiscalisation.Model.Document.DocumentPayment payment)
    {
      return (object) payment != null && (payment.UniqueReadablePaymentIdentifier == this.UniqueReadablePaymentIdentifier && payment.CurrencyIsoCode == this.CurrencyIsoCode && payment.PaymentType == this.PaymentType);
    }

    /// <summary>
    /// Builds the reversal: Amount and ForeignAmount change sign, while the exchange rate, tax
    /// value and VAT percent keep their sign; IsCash is copied.
    /// </summary>
    public Payment Invert()
    {
      return new Payment()
      {
        CurrencyIsoCode = this.CurrencyIsoCode,
        Amount = -this.Amount,
        UniqueReadablePaymentIdentifier = this.UniqueReadablePaymentIdentifier,
        ForeignAmount = -this.ForeignAmount,
        ForeignAmountExchangeRate = this.ForeignAmountExchangeRate,
        IsCash = this.IsCash,
        PaymentType = this.PaymentType,
        VatIdentification = this.VatIdentification,
        TaxValue = this.TaxValue,
        VatPercent = this.VatPercent,
        Caption = this.Caption,
        VoucherId = this.VoucherId
      };
    }

    /// <summary>
    /// Two nulls are equal and a null never equals a payment, so `payment == null` tests for null; a
    /// Payment is compared with a DocumentPayment through Equals(DocumentPayment) (an operator for that pair
    /// made every `payment == null` ambiguous).
    /// </summary>
    public static bool operator ==(Payment payment1, Payment payment2)
    {
      return (object) payment1 == null ? (object) payment2 == null : payment1.Equals(payment2);
    }

    public static bool operator !=(Payment payment1, Payment payment2)
    {
      return !(payment1 == payment2);
    }
  }
}
