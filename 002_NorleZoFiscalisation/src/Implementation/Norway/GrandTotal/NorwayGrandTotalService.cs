using System;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    /// <summary>
    /// Accumulates the SAF-T grand totals for one register using the generic
    /// <see cref="GrandTotalStorageBase"/> of the solution. Two identifiers per register —
    /// one for gross sales, one for returns.
    /// </summary>
    public sealed class NorwayGrandTotalService
    {
        private readonly GrandTotalStorageBase _storage;

        public NorwayGrandTotalService(GrandTotalStorageBase storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        /// <summary>
        /// Suffixes keep the two totals of one register apart; "R1" yields "R1:GrandTotalSales" and
        /// "R1:GrandTotalReturns".
        /// </summary>
        private static string SalesId(string registerId) => registerId + ":GrandTotalSales";
        private static string ReturnsId(string registerId) => registerId + ":GrandTotalReturns";

        /// <summary>
        /// Idempotent — makes sure both grand-total identifiers exist for this register.
        /// </summary>
        public void EnsureRegister(string registerId)
        {
            if (string.IsNullOrEmpty(registerId)) throw new ArgumentNullException(nameof(registerId));
            EnsureIdentifier(SalesId(registerId));
            EnsureIdentifier(ReturnsId(registerId));
        }

        private void EnsureIdentifier(string identifier)
        {
            // Check first so the common case does no write and throws nothing.
            if (_storage.IdentifierExists(identifier)) return;
            try
            {
                // CreateIdentifier is treated as throwing ArgumentException when the identifier
                // already exists.
                _storage.CreateIdentifier(identifier, new IdentifierConfiguration(false));
            }
            catch (ArgumentException)
            {
                // Another instance won the race to create it — the invariant we needed is still met.
                if (!_storage.IdentifierExists(identifier)) throw;
            }
        }

        /// <summary>
        /// Adds the absolute value of <paramref name="grossInclVat"/> to the sales or
        /// returns identifier depending on its sign. Training documents
        /// (<paramref name="isTrainingMode"/>) and zero amounts are ignored.
        /// </summary>
        public void Accumulate(string registerId, decimal grossInclVat, DateTimeOffset timestamp, Guid documentId, bool isTrainingMode)
        {
            if (string.IsNullOrEmpty(registerId)) throw new ArgumentNullException(nameof(registerId));

            // Returns before EnsureRegister, so a register that only ever sees training or zero
            // documents gets no identifiers.
            if (isTrainingMode || grossInclVat == 0) return;

            EnsureRegister(registerId);

            if (grossInclVat > 0)
            {
                _storage.StoreGrandTotal(SalesId(registerId), grossInclVat, timestamp, documentId);
            }
            else
            {
                // Returns are stored as positive amounts, e.g. -25.00 adds 25.00 to the returns
                // total.
                _storage.StoreGrandTotal(ReturnsId(registerId), -grossInclVat, timestamp, documentId);
            }
        }

        /// <summary>
        /// Total gross sales ever recorded for this register.
        /// </summary>
        public decimal GetGrandTotalSales(string registerId)
        {
            // Unknown registers read as 0 rather than throwing; a null registerId also reaches
            // this check.
            if (!_storage.IdentifierExists(SalesId(registerId))) return 0;
            return _storage.GetIdentifierGrandTotal(SalesId(registerId));
        }

        /// <summary>
        /// Total return value ever recorded for this register, kept as a positive number.
        /// </summary>
        public decimal GetGrandTotalReturns(string registerId)
        {
            if (!_storage.IdentifierExists(ReturnsId(registerId))) return 0;
            return _storage.GetIdentifierGrandTotal(ReturnsId(registerId));
        }

        /// <summary>
        /// Net grand total of the register — sales minus returns. The two raw
        /// totals are reported separately via <see cref="GetGrandTotalSales"/> and
        /// <see cref="GetGrandTotalReturns"/>.
        /// </summary>
        public decimal GetGrandTotalNet(string registerId) => GetGrandTotalSales(registerId) - GetGrandTotalReturns(registerId);
    }
}
