/*
 * Exception recording which claim provider and authentication key need a secret change. Its
 * constructor validates both values, so passing a null or empty value makes the throw site raise
 * ArgumentNullException instead of this exception.
 */
namespace NorleZo.Common.Security.Model
{
    public class ChangeSecretException : Exception
    {
        public ChangeSecretException(string message, string claimProviderName, string authenticationKey) : base(message)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (string.IsNullOrEmpty(authenticationKey))
                throw new ArgumentNullException(nameof(authenticationKey));

            this.ClaimProviderName = claimProviderName;
            this.AuthenticationKey = authenticationKey;
        }

        public string ClaimProviderName { get; private set; }
        public string AuthenticationKey { get; private set; }
    }
}
