/*
 * Keeps fiscal client configurations in an in-memory dictionary keyed by UniqueClientId and runs
 * the provider's lookup and change operations over it. Each create, update or delete changes the
 * dictionary first and then calls StoreConfiguration, which subclasses supply along with
 * LoadConfiguration, so the persisted state follows the in-memory state. Create and update encrypt
 * the client's implementation configuration before storing it, and the object passed in is the one
 * the dictionary holds.
 */
using NorleZo.Fiscalisation.Configuration.DigitalReceipt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    public abstract class CachedConfigurationProviderBase : ConfigurationProviderBase
    {
        /// <summary>
        /// Keyed by each client's UniqueClientId; subclasses fill it when loading and read it when
        /// storing.
        /// </summary>
        protected Dictionary<Guid, FiscalClient> Clients = new Dictionary<Guid, FiscalClient>();

        public override void CreateClient(FiscalClient client)
        {
            // FiscalClient.Equals compares only UniqueClientId, so a different object with an id
            // already present is rejected here, before Add could throw.
            if (Clients.ContainsValue(client))
                throw new ArgumentException("Client already exists.");

            // Encryption runs on the caller's object before it goes into the dictionary, so that
            // same reference is what is stored.
            client.Encrypt();
            Clients.Add(client.UniqueClientId, client);

            StoreConfiguration();
        }

        public override Guid[] GetClients()
        {
            return Clients.Keys.ToArray();
        }

        public override FiscalClient[] GetFiscalClients()
        {
            return Clients.Values.ToArray();
        }

        public override void UpdateClient(FiscalClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            if (!Clients.ContainsKey(client.UniqueClientId))
                throw new KeyNotFoundException("Client not found to update.");

            client.Encrypt();
            // Replaces the stored reference as a whole; no fields of the earlier entry are merged
            // in.
            Clients[client.UniqueClientId] = client;
            StoreConfiguration();
        }

        public override void DeleteClient(Guid clientId)
        {
            // Guid.Empty is treated as a missing id.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (!Clients.ContainsKey(clientId))
                throw new KeyNotFoundException("Client was not found to delete.");

            Clients.Remove(clientId);
            StoreConfiguration();
        }

        public override FiscalClient GetClientConfiguration(Guid clientId)
        {
            if (Clients.TryGetValue(clientId, out FiscalClient result))
                return result;

            throw new KeyNotFoundException("Client does not exist.");
        }

        public override bool TryGetClientConfiguration(Guid clientId, out FiscalClient fiscalClient)
        {
            if (Clients.ContainsKey(clientId))
            {
                fiscalClient = Clients[clientId];
                return true;
            }

            fiscalClient = null;
            return false;
        }

        public override bool ClientExists(Guid clientId)
        {
            // Unlike TryGetClientConfiguration, an empty id throws here rather than returning
            // false.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            return Clients.ContainsKey(clientId);
        }

        public override bool ClientExists(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentNullException(nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentNullException(nameof(terminalNumber));

            if (Clients.Count == 0)
            {
                return false;
            }

            // A match needs one identification entry with equal Type and Identification, plus
            // equal store and terminal numbers. Clients with a null identification array are
            // skipped, and the string comparisons are ordinal and case-sensitive.
            return Clients.Where(a => a.Value.CompanyIdentification != null && a.Value.CompanyIdentification.Any(b => b != null && b.Type == companyIdentification.Type && b.Identification == companyIdentification.Identification) && a.Value.StoreNumber == storeNumber && a.Value.TerminalNumber == terminalNumber).Any();
        }

        public override bool ClientExists(Guid licenseConsumerId, string storeNumber, string terminalNumber)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException(nameof(licenseConsumerId));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentNullException(nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentNullException(nameof(terminalNumber));

            if (Clients.Count == 0)
            {
                return false;
            }

            // Uses the same store and terminal match, keyed on LicenseConsumerId instead of
            // company identification.
            return Clients.Where(a => a.Value.LicenseConsumerId == licenseConsumerId && a.Value.StoreNumber == storeNumber && a.Value.TerminalNumber == terminalNumber).Any();
        }
    }
}
