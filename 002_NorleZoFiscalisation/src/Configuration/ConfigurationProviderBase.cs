using System;
using NorleZo.Common.Security;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Contract for client configuration storage, plus string encryption helpers whose secret is
    /// derived from each client's id.
    /// </summary>
    public abstract class ConfigurationProviderBase
    {
        /// <summary>
        /// Salt which is used for all passwords.
        /// </summary>
        public const string EncryptionSalt = "<encryption-salt>";

        /// <summary>
        /// Saves an client configuration. This needs to be set BEFORE running 
        /// the constructor on IFiscalModul impelmentations.
        /// </summary>
        public abstract void CreateClient(FiscalClient client);

        /// <summary>
        /// Returns all client configuration uuids.
        /// </summary>
        /// <returns></returns>
        public abstract Guid[] GetClients();

        /// <summary>
        /// Returns all client configurations.
        /// </summary>
        /// <returns></returns>
        public abstract FiscalClient[] GetFiscalClients();

        /// <summary>
        /// Updates an configuration for client. This needs to be set BEFORE updating 
        /// the IFiscalModul configuration.
        /// </summary>
        public abstract void UpdateClient(FiscalClient client);

        /// <summary>
        /// Deletes the client. This needs to be done BEFORE running the destructor
        /// of IFiscalModul implementation.
        /// </summary>
        public abstract void DeleteClient(Guid clientId);

        /// <summary>
        /// CachedConfigurationProviderBase throws KeyNotFoundException for an unknown id, whereas
        /// TryGetClientConfiguration returns false.
        /// </summary>
        public abstract FiscalClient GetClientConfiguration(Guid clientId);

        public abstract bool TryGetClientConfiguration(Guid clientId, out FiscalClient fiscalClient);

        public abstract bool ClientExists(Guid clientId);

        public abstract bool ClientExists(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber);

        public abstract bool ClientExists(Guid licenseConsumerId, string storeNumber, string terminalNumber);

        public abstract void LoadConfiguration();

        /// <summary>
        /// CachedConfigurationProviderBase calls this after every create, update and delete.
        /// </summary>
        public abstract void StoreConfiguration();

        /// <summary>
        /// Helper function for decrypting encrypted string. Returns the input string if input string is not encrypted.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="stringToDecrypt"></param>
        /// <returns></returns>
        public static string DecryptString(Guid uniqueClientId, string stringToDecrypt)
        {
            // Both helpers reject an empty id with ArgumentNullException.
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            // Null and empty input both come back as "", never null.
            if (string.IsNullOrEmpty(stringToDecrypt))
                return string.Empty;

            // Plain text passes through unchanged, so values stored before encryption remain
            // readable.
            if (PasswordEncryption.IsEncryptedPasswordString(stringToDecrypt) == false)
                return stringToDecrypt;

            // The secret combines the client id with fixed text, and the salt is shared by all
            // clients. Changing the id, that text or the salt leaves stored values undecryptable.
            return PasswordEncryption.DecryptPasswordString(stringToDecrypt, _GetEncryptionSecret(uniqueClientId), EncryptionSalt);
        }

        /// <summary>
        /// Helper function for encrypting string. Returns the input string if input string is empty.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="stringToEncrypt"></param>
        /// <returns></returns>
        public static string EncryptString(Guid uniqueClientId, string stringToEncrypt)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(stringToEncrypt))
                return string.Empty;

            return PasswordEncryption.EncryptString(stringToEncrypt, _GetEncryptionSecret(uniqueClientId), EncryptionSalt);
        }

        private static string _GetEncryptionSecret(Guid uniqueClientId)
        {
            return $"<client-secret-prefix>{uniqueClientId}<client-secret-suffix>";
        }
    }
}
