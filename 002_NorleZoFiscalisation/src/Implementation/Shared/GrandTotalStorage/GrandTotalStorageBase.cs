/*
 * Keeps a running monetary total per identifier on top of abstract storage hooks that subclasses
 * implement. The identifier map lives in _identifiers; it is loaded in the constructor and
 * rewritten through StoreIdentifiersImplementation after each create or remove. Totals are read
 * and written only through the Get/StoreGrandTotalImplementation hooks. Every public method takes
 * _syncRoot, and because C# locks are reentrant, StoreGrandTotal and RemoveIdentifier can call
 * other locked public methods on the same thread. An identifier must be created, which stores a
 * zero total, before its total can be read or added to.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;

public abstract class GrandTotalStorageBase
{
    protected readonly ILogger<GrandTotalStorageBase> _logger;

    /// <summary>
    /// The constructor replaces this with the hook's result. The memory implementation returns this
    /// very instance from its load hook, so there it stays the same object.
    /// </summary>
    protected readonly Dictionary<string, IdentifierConfiguration> _identifiers = new Dictionary<string, IdentifierConfiguration>();
    protected readonly object _syncRoot = new object();
    
    protected abstract Dictionary<string, IdentifierConfiguration> GetStoredIdentifiersImplementation();
    protected abstract void StoreIdentifiersImplementation(Dictionary<string, IdentifierConfiguration> identifiers);
    protected abstract decimal StoreGrandTotalImplementation(string identifier, GrandTotal grandTotal);
    protected abstract GrandTotal GetGrandTotalImplementation(string identifier);

    public GrandTotalStorageBase(ILogger<GrandTotalStorageBase> logger)
    {
        this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // This virtual call runs before any derived constructor body, so subclass fields assigned
        // there are still unset while the hook runs.
        this._identifiers = GetStoredIdentifiersImplementation();
    }

    /// <summary>
    /// e.g. the machine number
    /// </summary>
    /// <param name="identifier"></param>
    /// <param name="configuration"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public void CreateIdentifier(string identifier, IdentifierConfiguration configuration)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        }
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        lock (this._syncRoot)
        {
            if (this._identifiers.ContainsKey(identifier))
            {
                throw new ArgumentException($"Identifier '{identifier}' already exists.", nameof(identifier));
            }
            // The map is updated and persisted before the zero total is written with the current
            // UTC time, so a new identifier starts at amount 0.
            this._identifiers.Add(identifier, configuration);
            StoreIdentifiersImplementation(this._identifiers);
            StoreGrandTotalImplementation(identifier, new GrandTotal(0, DateTimeOffset.UtcNow));
        }
    }

    public void RemoveIdentifier(string identifier, decimal amount)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        }

        lock (this._syncRoot)
        {
            if (!this._identifiers.ContainsKey(identifier))
            {
                throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));
            }
            // The caller must pass the current total, e.g. removing an identifier that stands at
            // 150.00 fails when 149.99 is passed. Only the identifier map is rewritten below; the
            // stored total is not deleted.
            if(GetIdentifierGrandTotal(identifier) != amount)
            {
                throw new ArgumentException($"Identifier '{identifier}' grand total does not match the provided amount.", nameof(amount));

            }
            this._identifiers.Remove(identifier);
            StoreIdentifiersImplementation(this._identifiers);
        }
    }

    public IEnumerable<string> GetStoredIdentifiers()
    {
        lock (this._syncRoot)
        {
            // A copy is returned so callers can enumerate it while other threads add or remove
            // identifiers.
            return new List<string>(_identifiers.Keys);
        }
    }

    public bool IdentifierExists(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        lock (_syncRoot)
        {
            return this._identifiers.ContainsKey(identifier);
        }
    }

    public IdentifierConfiguration GetIdentifierConfiguration(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        lock (this._syncRoot)
        {
            if (!this._identifiers.ContainsKey(identifier))
            {
                throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));
            }
            return this._identifiers[identifier];
        }
    }

    public decimal GetIdentifierGrandTotal(string identifier)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        }
        lock (_syncRoot)
        {
            if (!this._identifiers.ContainsKey(identifier))
            {
                throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));
            }
            return GetGrandTotalImplementation(identifier).Amount;
        }
    }

    /// <summary>
    /// Gets the timestamp of the last stored grand total. 
    /// If the grand total EnsureAscendingTime is set, 
    /// new values can only be stored if the provided timestamp is greater than this value.
    /// </summary>
    /// <param name="identifier"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public DateTimeOffset GetIdentifierLastTimestamp(string identifier)
    {
        if(string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        }
        lock (_syncRoot)
        {
            // There is no existence check here; both shown hooks throw ArgumentException for an
            // unknown identifier.
            return GetGrandTotalImplementation(identifier).LastTimestamp;
        }
    }

    public decimal StoreGrandTotal(string identifier, decimal amount, DateTimeOffset timestamp, Guid identification)
    {
        if (string.IsNullOrEmpty(identifier))
        {
            throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
        }

        lock (_syncRoot)
        {
            if (!this._identifiers.ContainsKey(identifier))
            {
                throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));
            }

            var configuration = this.GetIdentifierConfiguration(identifier);

            if(configuration.EnsureAscendingTime)
            {
                // Equal timestamps pass: with a last timestamp of 10:00, a call at 10:00 is
                // accepted and one at 09:59 throws.
                if (timestamp < GetIdentifierLastTimestamp(identifier))
                    throw new InvalidOperationException($"The provided timestamp '{timestamp}' is not greater than the last stored timestamp for identifier '{identifier}'.");
            }
            
            var grandTotal = GetGrandTotalImplementation(identifier);
            // The amount is added, so a negative amount lowers the total; e.g. 100.50 plus 20.25
            // stores and returns 120.75. Signature is carried over unchanged from the loaded
            // object.
            grandTotal.Amount += amount;
            grandTotal.LastTimestamp = timestamp;

            return StoreGrandTotalImplementation(identifier, grandTotal);

        }


    }
}
