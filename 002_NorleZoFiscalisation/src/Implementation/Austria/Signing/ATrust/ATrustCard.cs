/*
 * Disposable card type with a SetPin method that takes a pin string.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    public class ATrustCard : IDisposable
    {
        public void SetPin(string pin)
        {

        }

        public void Dispose()
        {

        }
    }
}
