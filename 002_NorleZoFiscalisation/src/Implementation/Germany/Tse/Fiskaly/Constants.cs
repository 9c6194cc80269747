/*
 * Holds the fixed root address of the middleware's version 2 API.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public static class Constants
    {
        public const string BaseAddress = "https://kassensichv-middleware.fiskaly.com/api/v2";
    }
}
