using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common.Security;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Interface for reading and writing fiscalisation configuration
    /// </summary>
    public abstract class ConfigurationProviderBase
    {
        /// <summary>
        /// Value used to create the Rfc2898 password vector
        /// </summary>
        public const string EncryptionSalt = "ENCRYPTION_SALT_PLACEHOLDER";

        /// <summary>
        /// Maps client id to the manual flag; guarded by the lock below because flags are taken and
        /// set from different callers.
        /// </summary>
        private readonly Dictionary<Guid, bool> _changedClients = new Dictionary<Guid, bool>();
        private readonly object _changedClientsLock = new object();

        /// <summary>
        /// Adds a new client.
        /// </summary>
        /// <param name="client">The cash register parameters.</param>
        public abstract void CreateClient(FiscalClient client);

        /// <summary>
        /// Gets all available clients.
        /// </summary>
        /// <returns>All clients ID</returns>
        public abstract Guid[] GetClients();

        /// <summary>
        /// Gets all available clients.
        /// </summary>
        /// <returns>Configurations of all clients</returns>
        public abstract FiscalClient[] GetFiscalClients();

        /// <summary>
        /// Updates an existing client.
        /// </summary>
        /// <param name="client">The cash register parameters.</param>
        public abstract void UpdateClient(FiscalClient client);

        /// <summary>
        /// Deletes existing client config.
        /// </summary>
        /// <param name="clientId">The id of the client to delete.</param>
        public abstract void DeleteClient(Guid clientId);

        /// <summary>
        /// Gets a device configuration by client id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>The <see cref="FiscalClient"/> with the specified client id.</returns>
        public abstract FiscalClient GetClientConfiguration(Guid clientId);

        /// <summary>
        /// Gets a device configuration by config id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="fiscalClient">The client information if it exists. Otherwise NULL.</param>
        /// <returns>true if a client exists for the specified client id, otherwise false. </returns>
        public abstract bool TryGetClientConfiguration(Guid clientId, out FiscalClient fiscalClient);

        /// <summary>
        /// Determines whether a client with the specified id exists.
        /// </summary>
        /// <param name="clientId">The id to check for.</param>
        /// <returns>
        /// <see langword="true" /> if the client with the specified id exists, otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="clientId" /> is <see cref="Guid.Empty" /></exception>
        public abstract bool ClientExists(Guid clientId);

        /// <summary>
        /// Determines whether a client with the specified company id, store number and terminal number exists.
        /// </summary>
        /// <param name="companyIdentification">The company identification to check for.</param>
        /// <param name="storeNumber">The store number to check for.</param>
        /// <param name="terminalNumber">The terminal number to check for.</param>
        /// <returns>
        ///   <see langword="true" /> if the client with the specified company id, store number and terminal number
        /// exists, otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="companyIdentification"/> is <see langword="null" />
        ///   or<br />
        /// <paramref name="storeNumber"/> is <see langword="null" /> or empty<br />
        /// <paramref name="terminalNumber"/> is <see langword="null" /> or empty</exception>
        public abstract bool ClientExists(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber);

        /// <summary>
        /// Determines whether a client with the specified license consumer id, store number and terminal number exists.
        /// </summary>
        /// <param name="licenseConsumerId">The license consumer id to check for.</param>
        /// <param name="storeNumber">The store number to check for.</param>
        /// <param name="terminalNumber">The terminal number to check for.</param>
        /// <returns>
        /// <see langword="true" /> if the client with the specified license consumer id, store number and terminal number exists, otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="licenseConsumerId"/> is <see cref="Guid.Empty"/>
        ///   or<br />
        /// <paramref name="storeNumber"/> is <see langword="null" /> or empty<br />
        /// <paramref name="terminalNumber"/> is <see langword="null" /> or empty</exception>
        public abstract bool ClientExists(Guid licenseConsumerId, string storeNumber, string terminalNumber);

        #region Utility methods

        /// <summary>
        /// An empty input returns empty, and a value not in encrypted form is returned unchanged,
        /// so plain legacy values still read.
        /// </summary>
        public static string DecryptString(Guid uniqueClientId, string stringToDecrypt)
        {
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            if (String.IsNullOrEmpty(stringToDecrypt))
            {
                return String.Empty;
            }

            if (!PasswordEncryption.IsEncryptedPasswordString(stringToDecrypt))
            {
                return stringToDecrypt;
            }

            // The secret is derived from the client id, so a value only decrypts with the id it
            // was encrypted for.
            return PasswordEncryption.DecryptPasswordString(stringToDecrypt, _GetEncryptionSecret(uniqueClientId), EncryptionSalt);
        }

        public static string EncryptString(Guid uniqueClientId, string stringToEncrypt)
        {
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }

            if (String.IsNullOrEmpty(stringToEncrypt))
            {
                return String.Empty;
            }

            // Always encrypts, even already-encrypted text; callers must not pass a value twice.
            return PasswordEncryption.EncryptString(stringToEncrypt, _GetEncryptionSecret(uniqueClientId), EncryptionSalt);
        }

        #endregion

        #region GetClientChanged and Derivatives

        /// <summary>
        /// Indicates if a client has changed and removes it from the changed mapping
        /// </summary>
        /// <param name="clientId">Client ID to check</param>
        /// <returns>True if the client has changed</returns>
        public bool TakeClientChanged(Guid clientId)
        {
            return TakeClientChanged(clientId, out _);
        }

        /// <summary>
        /// Indicates if a client has changed and removes it from the changed mapping
        /// </summary>
        /// <param name="clientId">Client ID to check</param>
        /// <param name="manual">True when the change starts manual subscription</param>
        /// <returns>True if the client has changed</returns>
        public bool TakeClientChanged(Guid clientId, out bool manual)
        {
            lock (_changedClientsLock)
            {
                // The out value is the stored manual flag, or false when the client is not marked.
                bool changed = _changedClients.TryGetValue(clientId, out manual);
                if (changed)
                {
                    _changedClients.Remove(clientId);
                    // A copy is handed over so the persisted snapshot cannot change under later
                    // edits.
                    PersistClientChangedList(new Dictionary<Guid, bool>(_changedClients));
                }

                return changed;
            }
        }

        /// <summary>
        /// Persist a dictionary of clients subscribed to periodic end of day generation
        /// </summary>
        /// <param name="changedClients"></param>
        protected virtual void PersistClientChangedList(Dictionary<Guid, bool> changedClients)
        {
        }

        /// <summary>
        /// Mark a client for subscription to periodic end of day generation
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="manual"></param>
        /// <returns></returns>
        protected bool MarkClientAsChanged(Guid clientId, bool manual = false)
        {
            lock (_changedClientsLock)
            {
                // A marked client is only re-marked to upgrade from automatic to manual; a manual
                // mark is never downgraded.
                var changed = !_changedClients.TryGetValue(clientId, out var wasManual) ||
                        (manual && !wasManual);
                if (changed)
                {
                    _changedClients[clientId] = manual;
                    PersistClientChangedList(new Dictionary<Guid, bool>(_changedClients));
                }

                return changed;
            }
        }

        /// <summary>
        /// Unmark a client for subscription to periodic end of day generation
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        protected bool MarkClientAsUnchanged(Guid clientId)
        {
            lock (_changedClientsLock)
            {
                var changed = _changedClients.Remove(clientId);
                if (changed)
                {
                    PersistClientChangedList(new Dictionary<Guid, bool>(_changedClients));
                }

                return changed;
            }
        }

        /// <summary>
        /// Reset the list of subscribed clients for periodic end of day generation
        /// </summary>
        /// <param name="changedClients"></param>
        /// <param name="persist">Persist the list</param>
        protected void ResetChangedClients(Dictionary<Guid, bool> changedClients = null, bool persist = false)
        {
            lock (_changedClientsLock)
            {
                // Replaces the whole set; with null, all marks are cleared. Nothing is persisted
                // unless asked.
                _changedClients.Clear();
                if (changedClients != null)
                {
                    foreach (var client in changedClients)
                    {
                        _changedClients.Add(client.Key, client.Value);
                    }
                }

                if (persist)
                {
                    PersistClientChangedList(new Dictionary<Guid, bool>(_changedClients));
                }
            }
        }

        /// <summary>
        /// Creates a client specific encryption secret string
        /// </summary>
        private static string _GetEncryptionSecret(Guid uniqueClientId) => $"!${uniqueClientId}CLIENT_SECRET_PLACEHOLDER";

        #endregion
    }
}
