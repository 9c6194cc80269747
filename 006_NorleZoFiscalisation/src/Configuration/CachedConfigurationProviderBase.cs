using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Base class for configuration providers which store a configuration in memory
    /// </summary>
    public abstract class CachedConfigurationProviderBase : ConfigurationProviderBase
    {
        /// <summary>
        /// Keep all clients in memory
        /// </summary>
        protected Dictionary<Guid, FiscalClient> Clients = new Dictionary<Guid, FiscalClient>();

        /// <summary>
        /// Loads the configuration from the data store and writes it to Clients dictionary
        /// </summary>
        protected abstract void LoadConfiguration();

        /// <summary>
        /// Stores the Clients dictionary to the data store
        /// </summary>
        protected abstract void StoreConfiguration();

        /// <summary>
        /// Adds a new client.
        /// </summary>
        /// <param name="client">The cash register parameters.</param>
        public override void CreateClient(FiscalClient client)
        {
            // Guid.Empty is rejected because it cannot serve as a dictionary key that
            // distinguishes clients.
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (client.UniqueClientId == Guid.Empty) throw new ArgumentException("Invalid UniqueClientId");
            if (Clients.ContainsKey(client.UniqueClientId)) throw new ArgumentException("Client already exists.");

            // Encrypts before storing, so the cached and persisted copy always holds encrypted
            // secrets.
            client.Encrypt();
            Clients.Add(client.UniqueClientId, client);

            // Persists after the in-memory add; if storing throws, the client stays in memory
            // unsaved.
            StoreConfiguration();
        }

        /// <summary>
        /// Gets all available clients.
        /// </summary>
        /// <returns>All clients ID</returns>
        public override Guid[] GetClients()
        {
            return Clients.Keys.ToArray();
        }

        /// <summary>
        /// Gets all available clients.
        /// </summary>
        /// <returns>Configurations of all clients</returns>
        public override FiscalClient[] GetFiscalClients()
        {
            return Clients.Values.ToArray();
        }

        /// <summary>
        /// Updates an existing client.
        /// </summary>
        /// <param name="client">The cash register parameters.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="client"/> cannot be null.
        /// </exception>
        /// <exception cref="KeyNotFoundException">
        /// Thrown when <paramref name="client"/> has no id or could not be found to update.
        /// </exception>
        public override void UpdateClient(FiscalClient client)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            // Updates never add; a missing id throws instead of creating the client.
            if (!Clients.ContainsKey(client.UniqueClientId)) throw new KeyNotFoundException("Client not found to update.");

            client.Encrypt();
            Clients[client.UniqueClientId] = client;

            StoreConfiguration();
            // Marked only after a successful store, flagging the client for periodic end-of-day
            // generation.
            MarkClientAsChanged(client.UniqueClientId);
        }

        /// <summary>
        /// Deletes existing client config.
        /// </summary>
        /// <param name="clientId">The id of the client to delete.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="clientId"/> cannot be null.
        /// </exception>
        /// <exception cref="KeyNotFoundException">
        /// Thrown when <paramref name="clientId"/> has no id or could not be found to delete.
        /// </exception>
        public override void DeleteClient(Guid clientId)
        {
            // An empty id is reported as ArgumentNullException, matching ClientExists.
            if (clientId == Guid.Empty) throw new ArgumentNullException(nameof(clientId));
            if (!Clients.ContainsKey(clientId)) throw new KeyNotFoundException("Client was not found to delete.");

            Clients.Remove(clientId);
            StoreConfiguration();
            // Clears any pending change flag so a deleted client is not processed later.
            MarkClientAsUnchanged(clientId);
        }

        /// <summary>
        /// Gets a device configuration by client id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>The <see cref="FiscalClient"/> with the specified client id.</returns>
        /// <exception cref="KeyNotFoundException">The client with the id was not found.</exception>
        public override FiscalClient GetClientConfiguration(Guid clientId)
        {
            if (Clients.TryGetValue(clientId, out var result))
            {
                return result;
            }

            throw new KeyNotFoundException("Client does not exist.");
        }

        /// <summary>
        /// Gets a device configuration by config id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="fiscalClient">The client.</param>
        /// <returns> returns <see cref="bool"/> value </returns>
        public override bool TryGetClientConfiguration(Guid clientId, out FiscalClient fiscalClient)
        {
            if (Clients.ContainsKey(clientId))
            {
                fiscalClient = Clients[clientId];
                return true;
            }
            else
            {
                fiscalClient = null;
                return false;
            }
        }
        
        /// <summary>
        /// Determines whether a client with the specified id exists.
        /// </summary>
        /// <param name="clientId">The id to check for.</param>
        /// <returns>
        /// <see langword="true" /> if the client with the specified id exists, otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="clientId"/> is empty</exception>
        public override bool ClientExists(Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            return Clients.ContainsKey(clientId);
        }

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
        public override bool ClientExists(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber)
        {
            if (companyIdentification == null)
            {
                throw new ArgumentNullException(nameof(companyIdentification));
            }

            if (string.IsNullOrEmpty(storeNumber))
            {
                throw new ArgumentNullException(nameof(storeNumber));
            }

            if (string.IsNullOrEmpty(terminalNumber))
            {
                throw new ArgumentNullException(nameof(terminalNumber));
            }

            if (Clients.Count == 0)
            {
                return false;
            }

            // Any one of the client's company identifications may match; store and terminal
            // numbers compare exactly and are case-sensitive.
            return Clients.Values.Any(a =>
                a.CompanyIdentification.Any(b => b.Type == companyIdentification.Type && b.Identification == companyIdentification.Identification) &&
                a.StoreNumber == storeNumber &&
                a.TerminalNumber == terminalNumber);
        }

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
        public override bool ClientExists(Guid licenseConsumerId, string storeNumber, string terminalNumber)
        {
            if (licenseConsumerId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(licenseConsumerId));
            }

            if (string.IsNullOrEmpty(storeNumber))
            {
                throw new ArgumentNullException(nameof(storeNumber));
            }

            if (string.IsNullOrEmpty(terminalNumber))
            {
                throw new ArgumentNullException(nameof(terminalNumber));
            }

            if (Clients.Count == 0)
            {
                return false;
            }

            return Clients.Values.Any(a => a.LicenseConsumerId == licenseConsumerId && a.StoreNumber == storeNumber && a.TerminalNumber == terminalNumber);
        }
    }
}
