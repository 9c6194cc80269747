/*
 * Internal card type holding no state, with a parameterless constructor.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing
{
    internal class PrimeSignCard
    {
        public PrimeSignCard()
        {
        }
    }
}
