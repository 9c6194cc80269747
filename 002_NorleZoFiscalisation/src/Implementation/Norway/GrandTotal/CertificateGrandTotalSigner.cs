using System;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using Microsoft.Extensions.Logging;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    /// <summary>
    /// An <see cref="IGrandTotalSigner"/> that takes the two operations it needs as
    /// delegates, so the host application can plug in its own certificate-based
    /// signing and verification.
    /// </summary>
    public sealed class CertificateGrandTotalSigner : IGrandTotalSigner
    {
        /// <summary>
        /// Called with the UTF-8 bytes of the payload; the returned Base64 string is stored as the
        /// signature.
        /// </summary>
        private readonly Func<byte[], string> _sign;
        private readonly Func<byte[], string, bool> _verify;

        /// <param name="sign">signs the UTF-8 bytes of the payload and returns the signature as a Base64 string</param>
        /// <param name="verify">verifies a Base64-encoded signature over the UTF-8 bytes of the payload</param>
        public CertificateGrandTotalSigner(Func<byte[], string> sign, Func<byte[], string, bool> verify)
        {
            _sign = sign ?? throw new ArgumentNullException(nameof(sign));
            _verify = verify ?? throw new ArgumentNullException(nameof(verify));
        }

        public string Sign(string payload)
        {
            // A null payload is a caller error on signing, while Verify below answers false
            // instead of throwing.
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            var bytes = Encoding.UTF8.GetBytes(payload);
            return _sign(bytes);
        }

        public bool Verify(string payload, string signature)
        {
            // A missing or empty signature can never verify, so the delegate is not even called
            // for it.
            if (payload == null || string.IsNullOrEmpty(signature)) return false;
            // Sign and Verify must encode the payload identically, or every stored total would
            // fail its check.
            var bytes = Encoding.UTF8.GetBytes(payload);
            return _verify(bytes, signature);
        }
    }
}
