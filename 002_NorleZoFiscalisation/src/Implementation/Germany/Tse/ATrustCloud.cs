/*
 * Declares an empty public class that has no state and only a parameterless constructor that does
 * nothing.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    public class ATrustCloud
    {
        public ATrustCloud()
        {
        }
    }
}
