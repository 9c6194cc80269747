using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Reflection;

namespace NorleZo.Fiscalisation.Model.Document;

public static class DocumentExtension
{
    public static List<DocumentPositionItem> GetItemPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document)
    {
        // Lines are picked by their Type tag and then cast. Every line tagged Item must therefore
        // be a DocumentPositionItem, or the cast throws.
        return document
            ?.Positions
            ?.Where(w => w.Type == DocumentPositionType.Item)
            .Cast<DocumentPositionItem>()
            .ToList();
    }

    public static List<DocumentPositionBooking> GetBookingPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document)
    {
        return document
            ?.Positions
            ?.Where(w => w.Type == DocumentPositionType.Booking)
            .Cast<DocumentPositionBooking>()
            .ToList();
    }

    public static IEnumerable<IBusinessTransactionTypePosition>? GetItemAndBookingPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        // The filter runs after the cast, so it sees only booking and item lines. A null filter
        // keeps them all.
        return document
            ?.Positions
            ?.Where(w => w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true));
    }

    public static IEnumerable<DocumentTaxPosition>? GetTaxPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document,
        bool notUseTaxPositions = true,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null,
        bool valuePositionCalculation = false)
    {
        // A null document or a null position list gives null rather than an empty sequence.
        if (document?.Positions == null) return null;
        // Stored tax positions are used only when the caller opts in and at least one exists.
        // Otherwise they are computed again from the item and booking lines.
        if (!notUseTaxPositions && document.TaxPositions is { Count: > 0 })
        {
            return document.TaxPositions;
        }
        var itemAndBookingPositions = document.GetItemAndBookingPositions(positionFilter);
        if (itemAndBookingPositions == null) return null;
        // The sums are rounded to two digits here. The overload keyed by item type passes false
        // instead.
        return itemAndBookingPositions.GetTaxPositions(valuePositionCalculation,
            document.AutomaticVatCalculation, true);
    }

    /// <summary>
    /// Calculates the VAT amounts contained in a gross amount.
    /// Handles a primary VAT rate and an optional second VAT rate.
    /// </summary>
    /// <param name="grossAmount">Gross value of the position (includes all taxes)</param>
    /// <param name="vatPercent">Primary VAT rate in percent (e.g., 20 = 20%)</param>
    /// <param name="vatPercent2">Secondary VAT rate in percent, optional</param>
    /// <returns>(vatAmount, vatAmount2) - VAT amounts in currency units. vatAmount2 is null if no secondary rate provided.</returns>
    /// <remarks>
    /// The calculation uses the formula: gross * VAT_rate / (1 + combined_rate). The combined rate
    /// is calculated as the sum of both VAT rates. VAT2 is only applied when
    /// vatPercent2 is provided and greater than zero.
    /// </remarks>
    private static (decimal vatAmount, decimal? vatAmount2) _CalculateVatAmountFromGross(decimal grossAmount, decimal vatPercent, decimal? vatPercent2)
    {
        // No rounding at tax calculation
        // Calculate combined VAT rate: 1.0 (100%) + primary VAT rate + optional secondary VAT rate
        // The rates are given in percent, so we divide by 100 to get the decimal factor
        var factorFor100Percent = 1 + (vatPercent / 100m) + (vatPercent2 is > 0
            ? vatPercent2.Value / 100m
            : 0);

        // Calculate primary VAT portion of gross amount: gross_amount * (primary_VAT / combined_rate)
        var vatAmount = grossAmount * (vatPercent / 100m) / factorFor100Percent;

        // Calculate secondary VAT portion only when vatPercent2 exists and is positive
        decimal? vatAmount2 = vatPercent2 is > 0
            // Calculate secondary VAT portion: gross_amount * (secondary_VAT / combined_rate)
            ? grossAmount * (vatPercent2.Value / 100m) / factorFor100Percent
            : null;

        // No rounding is done here. Callers round where they need to, so sums over many lines keep
        // full precision until the end.
        return (vatAmount, vatAmount2);
    }

    /// <summary>
    /// Calculates the VAT amounts for a net amount.
    /// Handles a primary VAT rate and an optional second VAT rate.
    /// </summary>
    /// <param name="netAmount">Net value of the position (excludes all taxes)</param>
    /// <param name="vatPercent">Primary VAT rate in percent (e.g., 20 = 20%)</param>
    /// <param name="vatPercent2">Secondary VAT rate in percent, optional</param>
    /// <returns>(vatAmount, vatAmount2) - VAT amounts in currency units. vatAmount2 is null if no secondary rate provided.</returns>
    /// <remarks>
    /// Each VAT amount is calculated directly from the net amount: net_amount * (VAT_rate / 100).
    /// </remarks>
    private static (decimal vatAmount, decimal? vatAmount2) _CalculateVatAmountFromNet(decimal netAmount,
        decimal vatPercent, decimal? vatPercent2)
    {
        // Calculate primary VAT from net amount: net_amount * (primary_VAT / 100)
        var vatAmount = netAmount * (vatPercent / 100m);

        // Calculate secondary VAT portion only when vatPercent2 exists and is positive
        decimal? vatAmount2 = vatPercent2 is > 0
            // Calculate secondary VAT from net amount: net_amount * (VAT2 / 100)
            ? netAmount * (vatPercent2 / 100m)
            : null;

        // As with the gross variant, the results are left unrounded.
        return (vatAmount, vatAmount2);
    }

    /// <summary>
    /// Handles VAT calculation based on the AutomaticVatCalculation mode and returns computed amounts.
    /// </summary>
    /// <param name="automaticVatCalculation">The VAT calculation mode to use</param>
    /// <param name="netValue">Net amount of the position</param>
    /// <param name="grossValue">Gross amount of the position</param>
    /// <param name="vatPercent">Primary VAT rate in percent points</param>
    /// <param name="vatAmount">Existing VAT amount (used when NoCalculation is requested)</param>
    /// <param name="vatPercent2">Secondary VAT rate in percent points, optional</param>
    /// <param name="vatAmount2">Existing secondary VAT amount, optional</param>
    /// <returns>A tuple containing (vatAmount, vatAmount2, computedNetAmount, computedGrossAmount)</returns>
    private static (decimal vatAmount, decimal? vatAmount2, decimal netAmount, decimal grossAmount) _GetVatAmounts(
        AutomaticVatCalculation automaticVatCalculation,
        decimal netValue, decimal grossValue,
        decimal vatPercent, decimal vatAmount,
        decimal? vatPercent2, decimal? vatAmount2)
    {
        switch (automaticVatCalculation)
        {
            case AutomaticVatCalculation.NoCalculation:
            {
                // The position's stored VAT amounts and values are passed through unchanged.
                return (vatAmount, vatAmount2, netValue, grossValue);
            }
            case AutomaticVatCalculation.NetValueCalculation:
            {
                (decimal vatAmount, decimal? vatAmount2) calcResult =
                    _CalculateVatAmountFromGross(grossValue, vatPercent, vatPercent2);
                // Net is the gross minus both VAT parts. For example, gross 130 at 20% and 10% has
                // a combined factor of 1.3, which gives VAT 20, VAT2 10 and net 100.
                decimal calcNetAmount = grossValue - calcResult.vatAmount - (calcResult.vatAmount2 ?? 0);
                return (calcResult.vatAmount, calcResult.vatAmount2, calcNetAmount, grossValue);
            }
            case AutomaticVatCalculation.GrossValueCalculation:
            {
                var calcResult = _CalculateVatAmountFromNet(netValue, vatPercent, vatPercent2);
                // Gross is the net plus both VAT parts. For example, net 100 at 20% gives VAT 20
                // and gross 120.
                decimal calcGrossAmount = netValue + calcResult.vatAmount + (calcResult.vatAmount2 ?? 0);
                return (calcResult.vatAmount, calcResult.vatAmount2, netValue, calcGrossAmount);
            }
            default:
                // Any mode outside the three handled ones throws, so a new enum member must be
                // added here before it is used.
                throw new Exception("Invalid value for automaticVatCalculation!");
        }
    }

    /// <summary>
    /// Calculates the tax positions from a single business transaction position.
    /// This method determines whether to use the position's own tax calculation or fall back to sub-item calculations,
    /// then computes the final VAT amounts based on the automatic calculation setting.
    /// </summary>
    /// <param name="position">
    /// The business transaction position from which to derive tax positions. A DocumentPositionItem
    /// with sub-item VAT calculation and sub-items is split into one tax position per sub-item.
    /// </param>
    /// <param name="automaticVatCalculation">
    /// Specifies how VAT should be calculated. Acceptable values:
    /// - NoCalculation: Use the provided VAT amounts directly without recomputing
    /// - NetValueCalculation: Calculate VAT and net value from gross value
    /// - GrossValueCalculation: Calculate VAT and gross value from net value
    /// </param>
    /// <returns>An enumerable containing one or more DocumentTaxPosition objects with calculated tax amounts.
    /// Returns a single tax position for simple cases, or one tax position per sub-item for items with sub-items.
    /// The values of sub-item tax positions are rounded to two decimal places.</returns>
    internal static IEnumerable<DocumentTaxPosition> GetTaxPositionsFromSinglePosition(
        IBusinessTransactionTypePosition position, AutomaticVatCalculation automaticVatCalculation)
    {
        // A position is split per sub-item only if it is an item, asks for sub-item VAT
        // calculation and has at least one sub-item. Every other position gives exactly one tax
        // position built from its own values.
        if (position.Type != DocumentPositionType.Item
            || position is not DocumentPositionItem { UseSubItemVatCalculation: true, SubItems.Count: > 0, } positionItem)
        {
            var calcResult = _GetVatAmounts(
                automaticVatCalculation,
                position.NetValue,
                position.GrossValue,
                position.VatPercent,
                position.TaxValue,
                position.VatPercent2,
                position.TaxValue2
            );
            return new List<DocumentTaxPosition>
            {
                new()
                {
                    // The VAT identification is the grouping key in GetTaxPositions, so positions
                    // with equal identification are merged into one summary.
                    VatIdentification = position.VatIdentification,
                    VatPercent1 = position.VatPercent,
                    VatPercent2 = position.VatPercent2,
                    VatAmount = calcResult.vatAmount,
                    VatAmount2 = calcResult.vatAmount2,
                    NetAmount = calcResult.netAmount,
                    GrossAmount = calcResult.grossAmount,
                }
            };
        }
        else
        {
            // The parent's discount is spread over its sub-items by the ratio of discounted gross
            // to undiscounted gross. For example, gross 90 with base 100 gives 0.9, so a sub-item
            // with gross 50 becomes 45.
            var rabattFactor = positionItem.BaseGrossValue == 0
                ? 1m
                : positionItem.GrossValue / positionItem.BaseGrossValue;
            return positionItem.SubItems.Select(subItem =>
            {
                // Each sub-item keeps its own VAT rates, so one parent line can produce tax
                // positions under several VAT identifications.
                var grossAmount = subItem.GrossValue * rabattFactor;
                // Net is taken out of gross using the combined rate of both VAT rates. For
                // example, 45 at 20% gives 45 / 1.2 = 37.50.
                var netAmount = grossAmount
                                / ((100m + subItem.VatPercent + (subItem.VatPercent2 ?? 0)) / 100m);
                // Calculate VAT amounts of the sub-item from its discounted gross amount:
                var calcResult = _CalculateVatAmountFromGross(grossAmount, subItem.VatPercent, subItem.VatPercent2);

                return new DocumentTaxPosition
                {
                    VatIdentification = subItem.VatIdentification,
                    VatPercent1 = subItem.VatPercent,
                    VatPercent2 = subItem.VatPercent2,
                    VatAmount = calcResult.vatAmount.RoundTwoDigits(),
                    VatAmount2 = calcResult.vatAmount2.HasValue ? calcResult.vatAmount2.Value.RoundTwoDigits() : 0,
                    NetAmount = netAmount.RoundTwoDigits(),
                    GrossAmount = grossAmount.RoundTwoDigits(),
                };
            });
        }
    }

    public static IEnumerable<DocumentTaxPosition> GetTaxPositions(
        this IEnumerable<IBusinessTransactionTypePosition> positions,
        bool valuePositionCalculation,
        AutomaticVatCalculation automaticVatCalculation,
        bool
            roundTwoDigitsOnSumCalculation)
    {
        // When this is set, each group's VAT is computed again from its summed net or gross. This
        // avoids adding up per-line VAT amounts, which can differ by rounding cents from VAT on
        // the total.
        if (valuePositionCalculation)
        {
            var data = positions
                .SelectMany(position => GetTaxPositionsFromSinglePosition(position, automaticVatCalculation))
                .GroupBy(x => x.VatIdentification, (key, group) =>
                {
                    var netAmount = group.Sum(s => s.NetAmount);
                    // The VAT rates are taken from the first line of the group. This assumes every
                    // line sharing a VAT identification also shares its rates.
                    var vatPercent1 = group.First().VatPercent1;
                    var vatAmount = group.Sum(s => s.VatAmount);
                    var vatPercent2 = group.First().VatPercent2;
                    // Summing nullable amounts skips nulls. A group with no secondary VAT
                    // therefore sums to 0 rather than null.
                    var vatAmount2 = group.Sum(s => s.VatAmount2);
                    var grossAmount = group.Sum(s => s.GrossAmount);

                    // Recalculate VAT amounts from summed net/gross amounts
                    var calcResult = _GetVatAmounts(
                        automaticVatCalculation,
                        netAmount,
                        grossAmount,
                        vatPercent1,
                        vatAmount,
                        vatPercent2,
                        vatAmount2
                    );

                    // Rounding to two digits happens only after summing, and only when the caller
                    // asks for it.
                    return new DocumentTaxPosition
                    {
                        VatIdentification = key,
                        VatPercent1 = vatPercent1,
                        VatPercent2 = vatPercent2,
                        VatAmount = roundTwoDigitsOnSumCalculation
                            ? calcResult.vatAmount.RoundTwoDigits()
                            : calcResult.vatAmount,
                        VatAmount2 = calcResult.vatAmount2.HasValue
                            ? roundTwoDigitsOnSumCalculation
                                ? calcResult.vatAmount2.Value.RoundTwoDigits()
                                : calcResult.vatAmount2.Value
                            : calcResult.vatAmount2,
                        NetAmount = roundTwoDigitsOnSumCalculation ? netAmount.RoundTwoDigits() : netAmount,
                        GrossAmount = roundTwoDigitsOnSumCalculation ? grossAmount.RoundTwoDigits() : grossAmount
                    };
                });
            // The result is a lazy query, so it is evaluated each time it is enumerated.
            return data;
        }
        else
        {
            // Without recalculation the per-line amounts are simply summed and nothing is rounded.
            var data = positions
                .SelectMany(position => GetTaxPositionsFromSinglePosition(position, automaticVatCalculation))
                .GroupBy(x => x.VatIdentification, (key, group) =>
                {
                    return new DocumentTaxPosition
                    {
                        VatIdentification = key,
                        VatPercent1 = group.First().VatPercent1,
                        VatAmount = group.Sum(s => s.VatAmount),
                        VatAmount2 = group.Sum(s => s.VatAmount2),
                        NetAmount = group.Sum(s => s.NetAmount),
                        GrossAmount = group.Sum(s => s.GrossAmount),
                        VatPercent2 = group.First().VatPercent2,
                    };
                });
            return data;
        }
    }

    /// <summary>
    /// Retrieves all positions from the document that are redeemed vouchers.
    /// </summary>
    /// <param name="document">The document to analyze. May be null.</param>
    /// <returns>
    /// An enumerable collection of IBusinessTransactionTypePosition objects that represent redeemed vouchers.
    /// Returns an empty list if the document is null, has no positions, or is a cancellation document.
    /// </returns>
    public static IEnumerable<IBusinessTransactionTypePosition> GetRedeemedPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document)
    {
        // Cancellation documents never report redeemed lines, and null input gives an empty list,
        // not null.
        if (document is not { Positions: not null } || document.CancellationDocument)
        {
            return new List<IBusinessTransactionTypePosition>();
        }

        // A redeemed deposit or voucher line is a non-cancelled line with a negative gross value.
        return document.GetItemAndBookingPositions(p =>
            p.BusinessTransactionType.In(
                BusinessTransactionType.Deposit,
                BusinessTransactionType.DepositOnEmpties,
                BusinessTransactionType.MultiPurposeVoucher,
                BusinessTransactionType.SinglePurposeVoucher)
            && p is { CancellationPosition: false, GrossValue: < 0 });
    }

    /// <summary>
    /// Rounds a decimal value to two decimal places using the <see cref="MidpointRounding.AwayFromZero"/> rule.
    /// </summary>
    /// <param name="value">The value to round.</param>
    /// <returns>The rounded value as a decimal.</returns>
    internal static decimal RoundTwoDigits(this decimal value)
    {
        // Midpoints round away from zero, so 2.345 becomes 2.35 and -2.345 becomes -2.35.
        return Math.Round(value, 2, MidpointRounding.AwayFromZero);
    }

    public static List<DocumentTaxPosition>? GetTaxPositions(
        this NorleZo.Fiscalisation.Model.Document.Document document, ItemType taxType,
        bool valuePositionCalculation)
    {
        if (document.Positions == null) return null;
        // Only booking and item lines are taken, and they are cast to the VAT position type. Lines
        // without an item type are left out.
        List<DocumentPositionVatPosition>? positions = document.Positions
            .Where(w => w.Type == DocumentPositionType.Booking || w.Type == DocumentPositionType.Item)
            .Cast<DocumentPositionVatPosition>()
            .Where(w => w.ItemType.HasValue && w.ItemType.Value == taxType)
            .ToList();
        // If no line matches the item type, the result is null, not an empty list.
        if (positions.Count == 0) return null;
        return positions.Cast<IBusinessTransactionTypePosition>()
            .GetTaxPositions(valuePositionCalculation, document.AutomaticVatCalculation, false).ToList();
    }

    public static IEnumerable<IBusinessTransactionTypePosition>? GetBusinessTransactionTypePositions(
        this NorleZo.Fiscalisation.Model.Document.Document document,
        BusinessTransactionType? businessTransactionType = null)
    {
        if (document == null) return null;
        if (document.Positions == null) return null;
        // Only lines that implement the transaction-type interface are considered, whatever their
        // Type tag is.
        if (businessTransactionType != null)
        {
            return document.Positions.Where(w => w.IsInheritedFromInterface<IBusinessTransactionTypePosition>())
                .Cast<IBusinessTransactionTypePosition>()
                .Where(w => w.BusinessTransactionType == businessTransactionType.Value);
        }

        return document.Positions.Where(w => w.IsInheritedFromInterface<IBusinessTransactionTypePosition>())
            .Cast<IBusinessTransactionTypePosition>();
    }

    public static decimal GetTotalGrossAmount(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        // The early return gives 0 when there are no booking or item lines. A filter that excludes
        // every line also gives 0 through the empty sum.
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0)
            return 0;
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true))
            .Sum(s => s.GrossValue);
    }

    public static decimal GetTotalBaseGrossAmount(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0)
            return 0;
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true))
            .Where(s => s is DocumentPositionItemBase)
            .Sum(s => (s as DocumentPositionItemBase)?.BaseGrossValue ?? 0m);
    }

    public static decimal GetTotalNetAmount(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0)
            return 0;
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true))
            .Sum(s => s.NetValue);
    }

    public static decimal GetTotalDiscountAmount(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<DocumentPositionItem, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        // Only item lines carry discounts. A line with a null discount list counts as 0.
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Item)) == 0)
            return 0;

        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Item))
            .Cast<DocumentPositionItem>()
            .Where(positionFilter ?? (p => true))
            .Sum(s => s.Discounts?.Sum(d => d.DiscountValue) ?? 0);
    }

    public static int GetTotalDiscountQuantity(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<DocumentPositionItem, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Item)) == 0)
            return 0;

        // This counts the item lines that pass the filter, not the discounts they carry.
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Item))
            .Cast<DocumentPositionItem>()
            .Where(positionFilter ?? (p => true))
            .Count();
    }

    public static decimal GetTotalTaxAmount(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0)
            return 0;
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true))
            .Sum(s => s.TaxValue);
    }

    public static decimal GetTotalTaxAmount2(this NorleZo.Fiscalisation.Model.Document.Document document,
        Func<IBusinessTransactionTypePosition, bool>? positionFilter = null)
    {
        if (document == null) return 0;
        if (document.Positions == null) return 0;
        if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0)
            return 0;
        return document.Positions
            .Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
            .Cast<IBusinessTransactionTypePosition>()
            .Where(positionFilter ?? (p => true))
            .Sum(s => s.TaxValue2 ?? 0);
    }

    public static List<string> GetVoucherIds(this NorleZo.Fiscalisation.Model.Document.Document document)
    {
        // Voucher ids come from voucher payments first and then from voucher booking lines, in
        // that order. Duplicates are kept.
        List<string> voucherIds = new List<string>();

        voucherIds.AddRange(document.Payments
            .Where(w => w.PaymentType.HasValue &&
                        w.PaymentType.Value.In(PaymentType.SinglePurposeVoucher, PaymentType.MultiPurposeVoucher))
            .Select(s => s.GetVoucherId()!));
        voucherIds.AddRange(document.Positions
            .Where(w => w.Type == DocumentPositionType.Booking)
            .Cast<DocumentPositionBooking>()
            .Where(w => w.BusinessTransactionType.In(BusinessTransactionType.SinglePurposeVoucher,
                BusinessTransactionType.MultiPurposeVoucher))
            .Select(s => s.GetVoucherId()!));
        return voucherIds;
    }

    /// <summary>
    /// Calculates discounted values for a sub-item relative to its parent.
    /// </summary>
    /// <param name="subItem">The sub-item whose values should be adjusted.</param>
    /// <param name="parent">The parent document position item containing base values.</param>
    /// <returns>Tuple of (gross, net, tax1, tax2) values as decimals.</returns>
    public static (decimal grossValue, decimal netValue, decimal taxValue, decimal? taxValue2) CalculateDiscountedValues(
        this DocumentPositionSubItem subItem, DocumentPositionItem parent)
    {
        decimal grossValue = subItem.GrossValue;
        decimal netValue = subItem.NetValue;
        decimal taxValue = subItem.TaxValue;
        decimal? taxValue2 = subItem.TaxValue2;

        // The values are returned unchanged when there is no base value to scale by, when the
        // parent gross is 0, or when no discount applies.
        if (parent.BaseGrossValue == 0 || parent.GrossValue == 0 || parent.GrossValue == parent.BaseGrossValue)
            return (grossValue, netValue, taxValue, taxValue2);

        // The discount ratio is the same as in GetTaxPositionsFromSinglePosition. Here every value
        // is rounded to two digits right away.
        decimal rabattFactor = parent.GrossValue / parent.BaseGrossValue;
        // For example, with a ratio of 0.9, a sub-item gross of 50 becomes 45.00.
        grossValue = Math.Round(subItem.GrossValue * rabattFactor, 2, MidpointRounding.AwayFromZero);
        // Net divides out the combined rate. For example, 45 at 20% gives 37.50.
        netValue = Math.Round(grossValue / ((100m + subItem.VatPercent + (subItem.VatPercent2 ?? 0)) / 100m), 2,
            MidpointRounding.AwayFromZero);
        // For example, 45 at 20% gives 45 * 0.2 / 1.2 = 7.50.
        taxValue = Math.Round(grossValue * (subItem.VatPercent / 100m) / ((100m + subItem.VatPercent + (subItem.VatPercent2 ?? 0)) / 100m), 2,
            MidpointRounding.AwayFromZero);
        // A missing secondary rate leaves the secondary tax null rather than 0.
        taxValue2 = subItem.VatPercent2 == null
            ? null
            : Math.Round(grossValue * (subItem.VatPercent2.Value / 100m) / ((100m + subItem.VatPercent + subItem.VatPercent2.Value) / 100m), 2,
                MidpointRounding.AwayFromZero);

        return (grossValue, netValue, taxValue, taxValue2);
    }
}
