/*
 * Describes one VAT rate, optionally with a second rate on top, and the period it is valid for,
 * and offers static conversions between gross, net and tax amounts. Every gross conversion uses
 * the sum of both rates as the markup, while each tax value takes its own share of the net amount.
 * A missing second rate counts as zero. The converters that divide by a rate return zero when that
 * rate is zero.
 */
using NorleZo.Fiscalisation.Constants;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace NorleZo.Fiscalisation.Model
{
  [Serializable]
  public class Vat : ICloneable
  {
    [Required]
    public decimal VatPercent { get; set; }

    public decimal? VatPercent2 { get; set; }

    [Obsolete("use VatPercent instead!")]
    public List<decimal> VatPercents => new List<decimal>()
    {
      this.VatPercent
    };

    [Required]
    public int VatIdentification { get; set; }

    public string Caption { get; set; }

    public string Caption_EN { get; set; }

    /// <summary>
    /// Without explicit bounds, a rate is valid from CommonConstants.MinDate to
    /// CommonConstants.MaxDate, both at a UTC offset of zero.
    /// </summary>
    [Required]
    public DateTimeOffset ValidFrom { get; set; } = new DateTimeOffset(CommonConstants.MinDate, TimeSpan.Zero);

    [Required]
    public DateTimeOffset ValidTo { get; set; } = new DateTimeOffset(CommonConstants.MaxDate, TimeSpan.Zero);

    [Required]
    public bool SkipVatPercentageValidation { get; set; }

    /// <summary>
    /// Example: rates 10 and 5 with a gross of 115 give 115 / 1.15 = 100 net; for the same input
    /// GetTaxValueFromGrossValue gives 10 and GetTaxValue2FromGrossValue gives 5.
    /// </summary>
    public static decimal GetNetValue(
      decimal vatPercent1,
      decimal grossValue,
      decimal? vatPercent2)
    {
      return grossValue / (Decimal.One + (vatPercent1 + vatPercent2.GetValueOrDefault()) / 100M);
    }

    public static decimal GetGrossValue(
      decimal vatPercent1,
      decimal netValue,
      decimal? vatPercent2)
    {
      return netValue * (Decimal.One + (vatPercent1 + vatPercent2.GetValueOrDefault()) / 100M);
    }

    public static decimal GetTaxValueFromGrossValue(
      decimal vatPercent1,
      decimal grossValue,
      decimal? vatPercent2)
    {
      return grossValue / (Decimal.One + (vatPercent1 + vatPercent2.GetValueOrDefault()) / 100M) * vatPercent1 / 100M;
    }

    public static decimal GetTaxValue2FromGrossValue(
      decimal vatPercent1,
      decimal grossValue,
      decimal? vatPercent2)
    {
      return grossValue / (Decimal.One + (vatPercent1 + vatPercent2.GetValueOrDefault()) / 100M) * vatPercent2.GetValueOrDefault() / 100M;
    }

    public static decimal GetGrossValueFromTaxValue(
      decimal vatPercent1,
      decimal taxValue,
      decimal? vatPercent2)
    {
      if (!(vatPercent1 != Decimal.Zero))
        return Decimal.Zero;
      // Recovers the net amount from the first tax share, then marks it up by both rates: a tax of
      // 19 at 19 % gives 100 net and 119 gross.
      return taxValue / (vatPercent1 / 100M) * (Decimal.One + (vatPercent1 + vatPercent2.GetValueOrDefault()) / 100M);
    }

    public static decimal GetGrossValueFromTaxValue2(
      decimal vatPercent1,
      decimal taxValue2,
      decimal? vatPercent2)
    {
      if (!(vatPercent2.GetValueOrDefault() != Decimal.Zero))
        return Decimal.Zero;
      return taxValue2 / (vatPercent2.Value / 100M) * (Decimal.One + (vatPercent1 + vatPercent2.Value) / 100M);
    }

    /// <summary>
    /// The second rate plays no part here.
    /// </summary>
    public static decimal GetTaxValueFromNetValue(decimal vatPercent, decimal netValue)
    {
      return netValue * vatPercent / 100M;
    }

    public static decimal GetNetValueFromTaxValue(decimal vatPercent, decimal taxValue)
    {
      if (!(vatPercent != Decimal.Zero))
        return Decimal.Zero;
      return taxValue / vatPercent * 100M;
    }

    public object Clone() => this.DeepClone<Vat>();

    public override string ToString()
    {
      decimal? vatPercent2 = this.VatPercent2;
      // The format "0.00####" prints two to six decimals in the current culture, so 19 prints as
      // 19.00 and 7.125 as 7.125; when a second rate is set, it follows after a comma.
      if (!vatPercent2.HasValue)
        return $"{this.VatIdentification} {this.VatPercent.ToString("0.00####")}% {this.Caption}";
      vatPercent2 = this.VatPercent2;
      return $"{this.VatIdentification} {this.VatPercent.ToString("0.00####")}%,{vatPercent2.Value.ToString("0.00####")}% {this.Caption}";
    }
  }
}
