/*
 * Holds a key-secret provider's stored secret and a must-change flag.
 */
namespace NorleZo.Common.Security.ClaimProvider
{
    public class KeySecretAuthenticationData
    {
        public string? Secret { get; set; }
        public bool MustChange { get; set; }
    }
}
