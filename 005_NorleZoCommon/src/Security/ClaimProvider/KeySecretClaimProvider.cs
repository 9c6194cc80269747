/*
 * Checks an API key and its secret. The data provider, asked under this provider's name, returns
 * the stored secret and a must-change flag for the key. A missing or different secret gives a
 * Failed result, and a matching secret whose flag is set throws ChangeSecretException. Otherwise
 * the result is a success carrying the principal mapped to the key as an ApiKey.
 */
using NorleZo.Common.Security.Model;

namespace NorleZo.Common.Security.ClaimProvider
{
    /// <summary>
    /// Authenticates an authentication key and its secret (in this order) against the stored ones; the
    /// principal is the one mapped to the key.
    /// </summary>
    public class KeySecretClaimProvider : ClaimProvider
    {
        private readonly IKeySecretClaimDataProvider _keySecretDataProvider;

        public KeySecretClaimProvider(IKeySecretClaimDataProvider claimDataProvider) : base(claimDataProvider)
        {
            _keySecretDataProvider = claimDataProvider;
        }

        public override ClaimMappingResult Authenticate(params string[] authentication)
        {
            if (authentication == null || authentication.Length != 2)
                throw new ArgumentException("Authentication key and secret expected.", nameof(authentication));

            var storedSecret = _keySecretDataProvider.ReadAuthentication(ClaimProviderName, authentication[0], out var mustChange);
            // A null stored secret means the key is unknown; the comparison is exact and
            // case-sensitive.
            if (storedSecret == null || storedSecret != authentication[1])
                return new ClaimMappingResult(AuthenticationResult.Failed);

            // Reached only with a correct secret, so a wrong secret never triggers the change
            // request.
            if (mustChange)
                throw new ChangeSecretException("The secret must be changed.", ClaimProviderName, authentication[0]);

            return new ClaimMappingResult(AuthenticationResult.Sucess, GetPrincipalFromClaimMapping(nameof(PrincipalType.ApiKey), authentication[0]));
        }

        public override bool TryAuthenticate(params string[] authentication)
        {
            try
            {
                // Every exception gives false, including a wrong argument count and the
                // must-change exception, so a secret that must be changed does not authenticate
                // here.
                return Authenticate(authentication).AuthenticationResult == AuthenticationResult.Sucess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool AuthenticationKeyExists(string authenticationKey)
        {
            return _keySecretDataProvider.AuthenticationKeyExists(ClaimProviderName, authenticationKey);
        }
    }
}
