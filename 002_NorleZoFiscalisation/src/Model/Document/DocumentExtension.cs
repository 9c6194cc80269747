/*
 * Provides read-only queries over a Document's position and payment lists: filtered views by
 * position type, per-VAT-rate tax breakdowns, sums of gross, net and tax amounts,
 * business-transaction-type filters and voucher id collection. Type filters rely on each
 * position's Type value matching its runtime class, because the filtered results are cast to Item,
 * Booking or VatPosition classes. Tax breakdowns are built by grouping Booking and Item positions
 * on VatIdentification. Voucher ids are gathered from DocumentPayment and DocumentPositionBooking
 * through their own GetVoucherId methods.
 */
using NorleZo.Common;
using NorleZo.Common.Reflection;
using NorleZo.Fiscalisation.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Fiscalisation.Common.Utilities;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Model.Document
{
    public static class DocumentExtension
    {
        public static List<DocumentPositionItem> GetItemPositions(this Document document)
        {
            // Returns null rather than an empty list when either the document or its Positions
            // list is null; Cast throws if a position reports Item but is not a
            // DocumentPositionItem.
            return document?.Positions?.Where(w => w.Type == DocumentPositionType.Item).Cast<DocumentPositionItem>().ToList();
        }

        public static List<DocumentPositionBooking> GetBookingPositions(this Document document)
        {
            return document?.Positions?.Where(w => w.Type == DocumentPositionType.Booking).Cast<DocumentPositionBooking>().ToList();
        }

        public static List<DocumentPositionVatPosition> GetItemAndBookingPositions(this Document document)
        {
            // Booking and Item positions share the DocumentPositionVatPosition base, so this
            // combined list exposes their VAT, net and gross values together.
            return document?.Positions?.Where(w => w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)).Cast<DocumentPositionVatPosition>().ToList();
        }

        /// <summary>
        /// Compute a tax breakdown based on documents item positions
        /// </summary>
        /// <returns>Tax breakdown</returns>
        public static List<DocumentTaxPosition> GetTaxPositions(this Document document, bool notUseTaxPositions = true)
        {
            // Document itself is not null-checked. With the default notUseTaxPositions = true the
            // breakdown is always recomputed; passing false returns the stored TaxPositions
            // instead, but only when that list is non-empty.
            if (document.Positions == null) return null;
            if (!notUseTaxPositions && document.TaxPositions != null && document.TaxPositions.Count > 0) return document.TaxPositions;


            return GetTaxPositions(document.Positions.Where(w => w.Type == DocumentPositionType.Booking || w.Type == DocumentPositionType.Item).Cast<DocumentPositionVatPosition>());
        }


        /// <summary>
        /// Compute a tax breakdown based on documents item positions
        /// </summary>
        /// <returns>Tax breakdown</returns>
        public static List<DocumentTaxPosition> GetTaxPositions(this IEnumerable<DocumentPositionVatPosition> positions)
        {
            // Positions with VatIdentification 0 count as untaxed and are left out; an empty input
            // gives an empty list, not null. VatPercent1 is copied from the first position of each
            // group, and VatAmount is gross minus net rather than the stored TaxValue. Example:
            // two positions with id 1, net 10 / gross 11.90 and net 20 / gross 23.80, give
            // NetAmount 30, GrossAmount 35.70, VatAmount 5.70.
            return
                    positions
                    .Where(w => w.VatIdentification != 0)
                    .GroupBy(
                         g => g.VatIdentification,
                        (key, group) => new DocumentTaxPosition()
                        {
                            VatIdentification = key,
                            VatPercent1 = group.First().VatPercent,
                            VatAmount = group.Sum(s => s.GrossValue - s.NetValue),
                            NetAmount = group.Sum(s => s.NetValue),
                            GrossAmount = group.Sum(s => s.GrossValue),
                        }).ToList();
        }

        /// <summary>
        /// Compute a tax breakdown based on documents item positions
        /// </summary>
        /// <returns>Tax breakdown</returns>

        public static List<DocumentTaxPosition> GetTaxPositions(this Document document, ItemTaxType taxType)
        {
            if (document.Positions == null) return null;

            // Positions whose ItemTaxType is null never match, whatever taxType is requested.
            var taxPositions = document.Positions.Where(w => w.Type == DocumentPositionType.Booking || w.Type == DocumentPositionType.Item).Cast<DocumentPositionVatPosition>()
                            .Where(w => w.ItemTaxType.HasValue && w.ItemTaxType.Value == taxType).ToList(); // filtered and casted items (by taxtype)

            // Returns null when no position has the requested tax type. If every match has
            // VatIdentification 0, the grouping below yields an empty list instead.
            if (taxPositions.Count == 0) return null;

            return
                    taxPositions
                    .Where(w => w.VatIdentification != 0)
                    .GroupBy(
                         g => g.VatIdentification,
                        (key, group) => new DocumentTaxPosition()
                        {
                            VatIdentification = key,
                            VatPercent1 = group.First().VatPercent,
                            VatAmount = group.Sum(s => s.GrossValue - s.NetValue),
                            NetAmount = group.Sum(s => s.NetValue),
                            GrossAmount = group.Sum(s => s.GrossValue),
                        }).ToList();
        }

        /// <summary>
        /// Returns null only for a null document or Positions list. Otherwise the result is a
        /// deferred query, so it is re-evaluated against Positions on every enumeration. A null
        /// businessTransactionType returns every position that passes the interface check.
        /// </summary>
        public static IEnumerable<IBusinessTransactionTypePosition> GetBusinessTransactionTypePositions(this Document document, BusinessTransactionType? businessTransactionType = null)
        {
            if (document == null) return null;
            if (document.Positions == null) return null;
            if (businessTransactionType.HasValue)
                return
                    document.Positions
                     .Where(w => w.IsInheritedFromInterface<IBusinessTransactionTypePosition>())
                     .Cast<IBusinessTransactionTypePosition>()
                     .Where(w => w.BusinessTransactionType == businessTransactionType.Value);
            else
                return
                    document.Positions
                     .Where(w => w.IsInheritedFromInterface<IBusinessTransactionTypePosition>())
                     .Cast<IBusinessTransactionTypePosition>();
        }

        /// <summary>
        /// Sums GrossValue over Booking and Item positions, returning 0 for a null document, null
        /// Positions or no matching positions.
        /// </summary>
        public static decimal GetTotalGrossAmount(this Document document)
        {
            if (document == null) return 0;
            if (document.Positions == null) return 0;
            if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0) return 0;

            return document.Positions.Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)).Sum(s => ((DocumentPositionVatPosition)s).GrossValue);
        }

        public static decimal GetTotalNetAmount(this Document document)
        {
            if (document == null) return 0;
            if (document.Positions == null) return 0;
            if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0) return 0;

            // Each matching position is cast directly to DocumentPositionVatPosition, so a
            // position that reports Booking or Item must derive from that class.
            return document.Positions.Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)).Sum(s => ((DocumentPositionVatPosition)s).NetValue);
        }

        public static decimal GetTotalTaxAmount(this Document document)
        {
            if (document == null) return 0;
            if (document.Positions == null) return 0;
            if (document.Positions.Count(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)) == 0) return 0;

            // Sums the stored TaxValue, which can differ from the gross-minus-net VatAmount that
            // GetTaxPositions computes.
            return document.Positions.Where(s => s.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item)).Sum(s => ((DocumentPositionVatPosition)s).TaxValue);
        }

        /// <summary>
        /// Neither Payments nor Positions is null-checked here. Payment voucher ids come first,
        /// followed by booking voucher ids, and an entry is null when its VoucherId field is
        /// absent.
        /// </summary>
        public static List<string> GetVoucherIds(this Document document)
        {
            var result = new List<string>();

            result.AddRange(document.Payments
                .Where(w => w.PaymentType.HasValue && w.PaymentType.Value.In(Model.PaymentType.SinglePurposeVoucher, Model.PaymentType.MultiPurposeVoucher))
                .Select(s => s.GetVoucherId()));

            result.AddRange(
                document.Positions.Where(w => w.Type == DocumentPositionType.Booking).Cast<DocumentPositionBooking>()
                .Where(w => w.BusinessTransactionType.In(BusinessTransactionType.SinglePurposeVoucher, BusinessTransactionType.MultiPurposeVoucher))
                .Select(s => s.GetVoucherId()));

            return result;

        }
    }
}
