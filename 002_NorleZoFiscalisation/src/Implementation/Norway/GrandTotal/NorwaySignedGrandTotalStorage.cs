using System;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using System.Globalization;

namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    // inside this namespace the plain name GrandTotal means the namespace itself
    using GrandTotal = NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model.GrandTotal;

    /// <summary>
    /// Tamper-evident grand-total storage: wraps the generic
    /// <see cref="FileGrandTotalStorage"/> with a signature. Every
    /// <see cref="StoreGrandTotalImplementation"/> call signs the just-updated amount +
    /// timestamp; every read re-verifies that signature and throws
    /// <see cref="GrandTotalTamperException"/> if it no longer matches.
    /// </summary>
    public sealed class NorwaySignedGrandTotalStorage : FileGrandTotalStorage
    {
        /// <summary>
        /// Every write is signed and every read verified through this signer; it must be able to
        /// verify what it signed.
        /// </summary>
        private readonly IGrandTotalSigner _signer;

        public NorwaySignedGrandTotalStorage(string basePath, IGrandTotalSigner signer, ILogger<GrandTotalStorageBase> logger)
            : base(basePath, logger)
        {
            _signer = signer ?? throw new ArgumentNullException(nameof(signer));
        }

        /// <summary>
        /// Must produce the same string at write and read time. The fixed "0.00" format and
        /// invariant culture keep the text stable across machine locales; e.g.
        /// "R1:GrandTotalSales;1234.50;" followed by the round-trip timestamp.
        /// </summary>
        private static string BuildPayload(string identifier, GrandTotal grandTotal)
        {
            // signed payload = identifier + ";" + amount + ";" + timestamp
            return $"{identifier};{grandTotal.Amount.ToString("0.00", CultureInfo.InvariantCulture)};{grandTotal.LastTimestamp.ToString("O", CultureInfo.InvariantCulture)}";
        }

        protected override decimal StoreGrandTotalImplementation(string identifier, GrandTotal grandTotal)
        {
            // Signs before the base class persists, so the stored record always carries a
            // signature over its own amount and timestamp.
            grandTotal.Signature = _signer.Sign(BuildPayload(identifier, grandTotal));
            return base.StoreGrandTotalImplementation(identifier, grandTotal);
        }

        protected override GrandTotal GetGrandTotalImplementation(string identifier)
        {
            var grandTotal = base.GetGrandTotalImplementation(identifier);
            // A missing record is passed through as null without a signature check.
            if (grandTotal == null) return null;
            // Any change to the amount, the timestamp or the identifier the record is read under
            // breaks verification.
            if (!_signer.Verify(BuildPayload(identifier, grandTotal), grandTotal.Signature))
            {
                throw new GrandTotalTamperException(
                    "Grand total for identifier '" + identifier + "' failed its signature check — the stored value may have been tampered with.");
            }
            return grandTotal;
        }
    }
}
