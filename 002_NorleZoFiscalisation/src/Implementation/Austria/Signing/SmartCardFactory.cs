/*
 * Sealed type whose only constructor is private, so it cannot be instantiated from outside.
 */
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    public sealed class SmartCardFactory
    {
        private SmartCardFactory()
        {
        }
    }
}
