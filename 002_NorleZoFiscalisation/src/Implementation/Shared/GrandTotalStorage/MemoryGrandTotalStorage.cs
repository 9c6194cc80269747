/*
 * Keeps identifiers and grand totals only in process memory, so nothing survives a restart.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage.Model;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;

public class MemoryGrandTotalStorage : GrandTotalStorageBase
{
    Dictionary<string, GrandTotal> _grandTotals = new Dictionary<string, GrandTotal>();

    public MemoryGrandTotalStorage(ILogger<GrandTotalStorageBase> logger): base(logger)
    {
    }

    protected override Dictionary<string, IdentifierConfiguration> GetStoredIdentifiersImplementation()
    {
        // Returns the base's own field-initialized dictionary, so the base constructor assigns
        // _identifiers to itself and starts empty.
        return this._identifiers;
    }

    /// <summary>
    /// Nothing to persist, because the base's _identifiers already is the store.
    /// </summary>
    protected override void StoreIdentifiersImplementation(Dictionary<string, IdentifierConfiguration> identifiers)
    {
    }

    protected override decimal StoreGrandTotalImplementation(string identifier, GrandTotal grandTotal)
    {
        // GrandTotal objects are kept by reference. StoreGrandTotal mutates the instance returned
        // by GetGrandTotalImplementation, so the stored entry has already changed before this
        // call.
        if (!this._grandTotals.ContainsKey(identifier))
        {
            this._grandTotals.Add(identifier, grandTotal);
        }
        else
        {
            this._grandTotals[identifier] = grandTotal;
        }
        return _grandTotals[identifier].Amount;
    }

    protected override GrandTotal GetGrandTotalImplementation(string identifier)
    {
        if (!this._grandTotals.ContainsKey(identifier))
            throw new ArgumentException($"Identifier '{identifier}' does not exist.", nameof(identifier));

        return this._grandTotals[identifier];
    }
}
